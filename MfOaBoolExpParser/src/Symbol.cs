//; -*- mode: c#;-*-

using CyviRelAPI;
using CyviRel.Extensibility.IntelligenceServices;
using OaBoolExpParser;

using System;
using System.Collections.Generic;

namespace MfOaBoolExpParser
{
    /// <summary>
    /// Analyzes boolean expressions with respect to a given set of
    /// M-Files-pregenerated (suggestion engine-based) metadata
    /// value assignments. Supports very simple expressions built
    /// using variables, literal strings and
    /// infix/prefix functions.
    /// The expressions are of the form literal([$variable][, literal])
    /// where the first literal is interpreted as a function (below),
    /// and the subsequent list is a comma-separated list of one or more
    /// terms.
    ///
    /// Terms are either <literals> (strings), <variablelist>,
    /// <constructexpression>, or a combination thereof. A <literal>
    /// is any sequence of characters prefixed and postfixed by a " char,
    /// and the characters \" and \\ represent the " char Unicode code and
    /// the \ char Unicode code, respectively. A <variable> is a sequence
    /// of characters (a-zA-Z0-9_)+ prefixed by a $ sign. A <constructexpression>
    /// is a term, followed by an infix function (currently ==), followed
    /// by a further term.
    ///
    /// The supported functions as follows. "var_{}" is short for
    /// var_eq|var_below|var_above|var_cont|var_reg.
    /// - var_{}($variable, "string", ...)`: `true` if one of the literal values is a full match for the `$variable`.
    /// - var_eq($variable, $variable2, ...)`: if two or more of the referenced `$variable`s have the same value.
    /// - `var_below($variable, etc.): true` if below in the regular value selection order (for all assignments of the variable)
    /// - `var_above($variable, etc.): true` if above in the regular value selection order (for all assignments of the variable)
    /// - `var_cont($variable, "string", ...)`: `true` if one of the literal values is found to be contained within the given `$variable`.
    /// - `var_reg($variable, "string", ...)`: `true` if one of the regular expression value patterns given as an argument matches the `$variable`.
    /// - `nvar_{}🡒 true if none of the string literals in the argument list is full match for the $variable.
    /// - nvar_eq($variable, $variable2, etc.): true if any two of the referenced $variables have the same value.
    /// - nvar_below($variable, etc.): true if below in the regular value selection order but not in the current configured value
    /// - nvar_above($variable, etc.): true if above in the regular value selection order but not in the current configured value
    /// - nvar_cont($variable, "string", ...): true if none of the literal values is found to be contained within the given $variable.
    /// - nvar_reg($variable, "string", ...): true if none of the regular expression value patterns given as an argument match the $variable.
    /// - print("string"): true unconditionally & the argument string written as output
    /// - printvar($variable): true unconditionally & value of variable written as output
    /// - true: (no arguments) unconditionally returns true
    /// - false: (no arguments) unconditionally returns false
    /// - not(): (a sole boolean expression as an argument) the logical not() operation (unary operator)
    /// - ands(): (all arguments boolean expressions) the logical () operation with an arbitrary number of operands
    /// - ors(): (all arguments boolean expressions) the logical || operation with an arbitrary number of operands
    /// - allof($variable, <boolexp>): (1st arg. variable reference and 2nd arg.
    ///   expression; boolean and-operation for all -- both or exactly one
    ///   -- of the values for the reference variable 2nd arg's parameterized expr.)
    /// - anyof($variable, <boolexp>): (1st arg. variable reference and 2nd arg.
    ///   expression; boolean or-operation for any of the values for the reference
    ///   variable 2nd arg's parameterized expr.)
    /// - noneof($variable, <boolexp>): (1st arg. variable reference and 2nd arg.
    ///   expression; boolean and-operation for none of the values for the reference
    ///   variable 2nd arg's parameterized expr.)
    /// - @foo(...): implements contextual function foo and calls the given callback with a list of arguments (constants or special function name). The callback may return any boolean value.
    /// - parmonad($pmonad, <boolexp>): parameterizes the expression by turning the value of $pmonad to constant "param", which you can then use in the <boolexp>.
    /// - anyreg("variable", "string", ...): creates a regular value generation variable with any regular values having certain given literal string values.
    /// - anycont("variable", "string", ...): creates a regular value generation variable with any regular values that contain the given literal string values.
    /// - anyregex("variable", "string", ...): creates a regular value generation variable with any regular values that contain the given RegEx-encoded patterns.
    /// - anyref("variable", "string", ...): creates a contextual function variable with literal string name values.
    /// </summary>
    abstract class SymbolEvaluator
    {
        internal DebugInfo debugInfo;
        public VariableValueList VarValueAssignments { get; set; }
        public string EncodedExpression { get; set; }

        public SymbolEvaluator(
            DebugInfo debugInfo,
            VariableValueList varValues,
            string encodedExpression)
        {
            this.debugInfo = debugInfo;
            this.VarValueAssignments = varValues;
            this.EncodedExpression = encodedExpression;
        }

        /// <summary>
        /// Scans a precompiled expression for tokens of the form letter plus digits, such as "V3"
        /// or "F12", and returns each one with its start index and length.
        /// </summary>
        internal List<PrefixSymbol> GetPrefixSymbols(string exp, char tokenLetter)
        {
            List<PrefixSymbol> symbols = new List<PrefixSymbol>();

            for (var i = 0; i < exp.Length; i++)
            {
                if (exp[i] == tokenLetter)
                {
                    var start = i;
                    // The outer loop's own increment then moves past the last digit, so the next
                    // scan starts after the token.
                    i++; // skip letter

                    var j = i;
                    for (; j < exp.Length; j++)
                    {
                        if (!char.IsDigit(exp[j]))
                        {
                            break;
                        }
                    }

                    // Length covers the letter plus the digits; for "F12" at index 4, i is 5 and j
                    // is 7, giving 7 - 4 = 3.
                    var symbolLength = j - (i - 1);

                    symbols.Add(new PrefixSymbol(
                        start, symbolLength,
                        exp.Substring(start, symbolLength)));
                }
            }

            return symbols;
        }

        /// <summary>
        /// Finds comparisons between two tokens, such as "V0==S1", reading the numeric index on
        /// each side. Two-character operators are tried before one-character ones so that "&lt;="
        /// is not read as "&lt;".
        /// </summary>
        internal List<InfixFunctionSymbol> GetInfixSymbols(string exp)
        {
            var twoCharacterOperators = new string[] { "==", "!=", "<=", ">=" };
            var oneCharacterOperators = new string[] { "<", ">" };
            List<InfixFunctionSymbol> symbols = new List<InfixFunctionSymbol>();

            for (var i = 0; i < exp.Length; i++)
            {
                foreach (var op in twoCharacterOperators)
                {
                    if (i + 1 < exp.Length &&
                        exp[i] == op[0] &&
                        exp[i + 1] == op[1])
                    {
                        string lhs = GetObjectFromLeft(exp, i);
                        string rhs = GetObjectFromRight(exp, i + 1);

                        int leftRef, rightRef;
                        try
                        {
                            // The substring drops the leading 'V' or 'S', so "V12" yields 12; a
                            // bad or empty index ends up as a parser exception.
                            leftRef = Convert.ToInt32(exp.Substring(i - lhs.Length + 1, lhs.Length - 1));
                            rightRef = Convert.ToInt32(exp.Substring(i + op.Length + 1, rhs.Length - 1));
                        } catch (Exception ex)
                        {
                            throw new MfObjectAnalyzerParserException("Bad infix operation. Technical error: " + ex.ToString());
                        }
                        debugInfo.AddMsgLine("\t\t\tObjects [" + leftRef + "] [" + op + "] [" + rightRef + "]");
                        symbols.Add(new InfixFunctionSymbol(i - lhs.Length, lhs.Length + op.Length + rhs.Length, op, lhs, rhs, leftRef, rightRef));
                        // Skips past the operator and the right-hand token so they are not scanned
                        // again.
                        i += op.Length + rhs.Length;
                        break;
                    }
                }

                // This loop runs even after a two-character match on the same pass, because the
                // break above only leaves the inner foreach.
                foreach (var op in oneCharacterOperators)
                {
                    if (i + 1 < exp.Length &&
                        exp[i] == op[0])
                    {
                        string lhs = GetObjectFromLeft(exp, i);
                        string rhs = GetObjectFromRight(exp, i);

                        int leftRef, rightRef;
                        try
                        {
                            leftRef = Convert.ToInt32(exp.Substring(i - lhs.Length + 1, lhs.Length - 1));
                            rightRef = Convert.ToInt32(exp.Substring(i + op.Length + 1, rhs.Length - 1));
                        }
                        catch (Exception ex)
                        {
                            throw new MfObjectAnalyzerParserException("Bad infix operation. Technical error: " + ex.ToString());
                        }
                        debugInfo.AddMsgLine("\t\t\tObjects [" + leftRef + "] [" + op + "] [" + rightRef + "]");
                        symbols.Add(new InfixFunctionSymbol(i - lhs.Length, lhs.Length + op.Length + rhs.Length, op, lhs, rhs, leftRef, rightRef));
                        i += op.Length + rhs.Length;
                        break;
                    }
                }
            }

            return symbols;
        }

        /// <summary>
        /// Walks left from the operator over digits and requires a 'V' or 'S' prefix; returns that
        /// token, for example "V3". Any other character before the digits throws.
        /// </summary>
        private string GetObjectFromLeft(string exp, int i)
        {
            int j = i - 1;

            for ( ; j >= 0; j--)
            {
                if (!char.IsDigit(exp[j]))
                {
                    if (exp[j] == 'V' || exp[j] == 'S')
                    {
                        break;
                    } else
                    {
                        throw new MfObjectAnalyzerParserException("Bad term before infix function. Was expecting variable or string literal.");
                    }
                }
            }

            return exp.Substring(j, i - j);
        }

        /// <summary>
        /// Returns the token that starts right after index i, which must begin with 'V' or 'S'.
        /// </summary>
        private string GetObjectFromRight(string exp, int i)
        {
            // Adding a sentinel char lets index i + 1 be read even when the operator sits at the
            // end of the string.
            string expExt = exp + "E"; // trick since we know exps. end w/ ')'

            if (expExt[i + 1] != 'V' && expExt[i + 1] != 'S')
            {
                throw new MfObjectAnalyzerParserException("Bad term after infix function. Was expecting variable or string literal.");
            }

            int j = i + 2;

            for (; j < exp.Length; j++)
            {
                if (!char.IsDigit(expExt[j]))
                {
                    break;
                }
            }

            return exp.Substring(i + 1, j - i - 1);
        }
    }

    /// <summary>
    /// A named variable and the suggested values it may take. Contextual function variables carry
    /// no values.
    /// </summary>
    public class VariableAssignment
    {
        public string Name { get; set; }

        public System.Collections.Generic.List<MetadataSuggestion> Values { get; set; } = new System.Collections.Generic.List<MetadataSuggestion>();

        public VariableType VariableType { get; set; }

        public VariableAssignment(string name, VariableType varType = VariableType.RegularValueRefVariable)
        {
            // The name must consist only of word characters, otherwise construction throws.
            if (!System.Text.RegularExpressions.Regex.Match(name, "^(\\w|_)+$", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Success)
            {
                throw new MfObjectAnalyzerParserException("Invalid variable assignment (bad chars in name).");
            }
            this.Name = name;
            this.VariableType = varType;
        }

        public void AddValue(MetadataSuggestion value)
        {
            if (this.VariableType != VariableType.RegularValueRefVariable)
            {
                throw new MfObjectAnalyzerParserException("Contextual function variables cannot have values.");
            }
            Values.Add(value);
        }
    }

    /// <summary>
    /// One combination, meaning a single value chosen for each variable in it.
    /// </summary>
    public class VariableValueList
    {
        public List<VariableValueAssignment> assignments = new List<VariableValueAssignment>();
        public VariableValueAssignment FindAssingmentByName(string name)
        {
            foreach (var i in assignments)
            {
                // Name matching is ordinal and case-sensitive; the first match wins.
                if (i.Name.Equals(name))
                {
                    return i;
                }
            }

            throw new Exception("Parse Error: Undefined variable reference for $" + name + ".");
        }
    }
}
