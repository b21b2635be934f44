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
    /// - `var_eq($variable, $variable2, ...)`: if two or more of the referenced `$variable`s have the same value.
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
    public class Parser
    {
        public DebugInfo DebugInfo { get; internal set; } = new DebugInfo();
        internal string PreCompiledExpressionString { get; set; }

        /// <summary>
        /// Token indices in the precompiled string, such as S0, V0 and F0, are positions in these
        /// lists.
        /// </summary>
        private List<StringLiteralTerm> stringLiteralTerms = new List<StringLiteralTerm>();
        private List<VariableTerm> variableTerms = new List<VariableTerm>();
        private List<FunctionTerm> functionTerms = new List<FunctionTerm>();
        private bool isParseCalled = false;

        public Parser(bool recordDebugInformation = false)
        {
            if (recordDebugInformation)
            {
                DebugInfo = new DebugInfo(true);
            }
        }

        /// <summary>
        /// Replaces each quoted literal with "S&lt;n&gt;" and stores its raw text, escapes
        /// included, in stringLiteralTerms. Whitespace outside literals is kept here and removed by
        /// the caller afterwards.
        /// </summary>
        private string ParseLiteralStrings(string exp)
        {
            int curStringLiteralIndex = 0;
            bool isInsideStringLiteral = false;
            int literalStartIndex = 0;
            string modifiedExpString = "";

            // Parse string literals
            for (int i = 0; i < exp.Length; i++)
            {
                if (!isInsideStringLiteral && exp[i] == '\"')
                {
                    isInsideStringLiteral = true;
                    literalStartIndex = i;
                    continue;
                }

                if (isInsideStringLiteral && exp[i] == '\\')
                {
                    // A backslash as the last character skips the check, so the literal is reported
                    // as unclosed.
                    if (i + 1 < exp.Length && exp[i + 1] != '\\' && exp[i + 1] != '\"')
                    {
                        throw new MfObjectAnalyzerParserException("Bad literal string escape sequence (at char " + i + ", starting from \"" + exp.Substring(literalStartIndex) + "\"); the only allowed escape sequences are \"\\\\\" and \"\\\"\".");
                    }
                    // Skips the escaped character so that \" does not close the literal.
                    i++;
                    continue;
                }

                if (isInsideStringLiteral && exp[i] == '\"')
                {
                    isInsideStringLiteral = false;
                    modifiedExpString += "S" + (curStringLiteralIndex++);
                    string literalText = exp.Substring(literalStartIndex + 1, i - (literalStartIndex + 1));
                    stringLiteralTerms.Add(new StringLiteralTerm(literalText));
                    continue;
                }

                if (!isInsideStringLiteral)
                {
                    modifiedExpString += exp[i];
                }
            }
            if (isInsideStringLiteral)
            {
                throw new MfObjectAnalyzerParserException("Unclosed literal string.");
            }
            return modifiedExpString;
        }

        /// <summary>
        /// Replaces each $name with "V&lt;n&gt;"; repeated names reuse the index of their first
        /// occurrence.
        /// </summary>
        private string ParseVariables(string exp)
        {
            int curVariableIndex = 0;
            bool isInsideVariable = false;
            int variableStartIndex = 0;
            string modifiedExpString = "";

            // Parse variables
            for (int i = 0; i < exp.Length; i++)
            {
                if (!isInsideVariable && exp[i] == '$')
                {
                    isInsideVariable = true;
                    variableStartIndex = i;
                    continue;
                }

                // A variable ends at the first character that is not a letter, digit or
                // underscore. That terminating character is emitted on the next pass.
                if (isInsideVariable && !(char.IsLetterOrDigit(exp[i]) || exp[i] == '_'))
                {
                    isInsideVariable = false;
                    var potentialVariable = exp.Substring(variableStartIndex + 1, i - (variableStartIndex + 1));

                    int dupe;
                    for (dupe = 0; dupe < variableTerms.Count; dupe++)
                    {
                        if (variableTerms[dupe].Name.Equals(potentialVariable))
                        {
                            break;
                        }
                    }

                    if (dupe < variableTerms.Count)
                    {
                        modifiedExpString += "V" + dupe;
                    }
                    else
                    {
                        modifiedExpString += "V" + (curVariableIndex++);
                        variableTerms.Add(new VariableTerm(potentialVariable));
                    }

                    // Steps back so the terminator is copied through on the next iteration.
                    i--;
                    continue;
                }

                if (!isInsideVariable)
                {
                    modifiedExpString += exp[i];
                }
            }
            // A variable running to the end of the string throws; expressions are expected to end
            // with ')'.
            if (isInsideVariable)
            {
                throw new MfObjectAnalyzerParserException("Unclosed variable term.");
            }
            return modifiedExpString;
        }

        /// <summary>
        /// Returns the identifier directly before index i, or an empty string when there is none,
        /// as with a bare "(" used for grouping.
        /// </summary>
        private string CheckIfAcceptableFunctionName(string exp, int i)
        {
            if (i == 0)
            {
                return "";
            }

            int keywordStartIndex = i - 1;
            for (int j = i-1; j >= 0; j--)
            {
                if (!(char.IsLetterOrDigit(exp[j]) || 
                    exp[j] == '_'))
                {
                    if (j == keywordStartIndex)
                    {
                        return "";
                    } else
                    {
                        break;
                    }
                }
                keywordStartIndex = j;
            }
            return exp.Substring(keywordStartIndex, i - keywordStartIndex).Trim();
        }

        /// <summary>
        /// Replaces name(args) with "F&lt;n&gt;", inner calls first: a call whose arguments still
        /// hold a '(' is left for a later pass, and passes repeat until nothing changes.
        /// </summary>
        private string ParseFunctions(string exp)
        {
            string modifiedExpString = "";

            for (int i = 0; i < exp.Length; i++)
            {
                if (exp[i] == '(')
                {
                    string keyword = CheckIfAcceptableFunctionName(exp, i);
                    if (!string.IsNullOrEmpty(keyword))
                    {
                        // IndexOf returns -1 when there is no ')' after the '('.
                        int j = exp.IndexOf(')', i);
                        if (j == -1)
                        {
                            throw new MfObjectAnalyzerParserException("Function " + keyword + " is missing the closing ')' char.");
                        }

                        string arguments = exp.Substring(i + 1, j - i - 1);
                        if (arguments.Contains('('))
                        {
                            modifiedExpString += exp[i];
                            continue;
                        }
                        var argumentTokens = arguments.Split(',');
                        // String.Split always returns at least one element, so an empty argument
                        // list gives one empty argument rather than throwing.
                        if (argumentTokens.Length == 0)
                        {
                            throw new MfObjectAnalyzerParserException("Function " + keyword + " is missing arguments.");
                        }

                        FunctionTerm functionTerm = new FunctionTerm(keyword);
                        foreach (string argumentToken in argumentTokens)
                        {
                            functionTerm.termReferences.Add(argumentToken);
                        }

                        // Removes the function name that was already copied to the output before
                        // the '(' was seen.
                        modifiedExpString = modifiedExpString.Substring(0, modifiedExpString.Length - keyword.Length);

                        functionTerms.Add(functionTerm);
                        modifiedExpString += "F" + (functionTerms.Count - 1);

                        // Advances to the ')' so the loop increment steps past it.
                        i += arguments.Length + 1;
                        continue;
                    }
                }

                modifiedExpString += exp[i];
            }

            return modifiedExpString == exp ? modifiedExpString : ParseFunctions(modifiedExpString);
        }

        /// <summary>
        /// Precompiles the expression in a fixed order: first literals, then whitespace removal,
        /// checks, variables and functions. Literals come first so that their contents are neither
        /// stripped nor checked. This may be called only once per instance because the term lists
        /// accumulate.
        /// </summary>
        public string Parse(string exp)
        {
            if (isParseCalled)
            {
                throw new MfObjectAnalyzerParserException("Multiple Parse() calls --- but the method may be called only once.");
            }
            isParseCalled = true;

            string expWithStringsParsed = ParseLiteralStrings(exp);

            if (DebugInfo.enabled)
            {
                DebugInfo.AddMsgLine("expWithStringsParsed: " + expWithStringsParsed);

            DebugInfo.AddMsgLine("String literals: ");
                foreach (StringLiteralTerm t in stringLiteralTerms)
                {
                    DebugInfo.AddMsgLine("[" + t.Value + "]");
                }
            }

            // Whitespace is removed only after literals have been extracted, so spaces inside
            // quotes survive.
            expWithStringsParsed = System.Text.RegularExpressions.Regex.Replace(expWithStringsParsed, @"\s+", "");

            CheckHeuristicValidationErrors(expWithStringsParsed);

            string expWithVariablesParsed = ParseVariables(expWithStringsParsed);

            if (DebugInfo.enabled)
            {
                DebugInfo.AddMsgLine("expWithVariablesParsed: " + expWithVariablesParsed);

                DebugInfo.AddMsgLine("Variables: ");
                foreach (VariableTerm t in variableTerms)
                {
                    DebugInfo.AddMsgLine("[" + t.Name + "] ");
                }
                DebugInfo.AddMsgLine();
            }

            string expWithFunctionsParsed = ParseFunctions(expWithVariablesParsed);

            if (DebugInfo.enabled)
            {
                DebugInfo.AddMsgLine("expWithFunctionsParsed: " + expWithFunctionsParsed);

                DebugInfo.AddMsgLine("Functions: ");
                foreach (FunctionTerm t in functionTerms)
                {
                    DebugInfo.AddMsgLine("[" + t.Name + "]");
                    foreach (string tr in t.termReferences)
                    {
                        DebugInfo.AddMsgLine("\t[" + tr + "]");
                    }
                }
            }

            DebugInfo.AddMsgLine("Result Precompiled expression string: " + expWithFunctionsParsed);
            PreCompiledExpressionString = expWithFunctionsParsed;
            return expWithFunctionsParsed;
        }

        /// <summary>
        /// Rejects forbidden punctuation outside literals and unbalanced brackets.
        /// </summary>
        private void CheckHeuristicValidationErrors(string s)
        {
            int bracketCount = 0;
            for (int i = 0; i < s.Length; i++)
            {
                // A '=' that is not part of "==", "!=", "<=" or ">=".
                if (i > 0 && i < s.Length - 1 && s[i] == '=' &&
                    s[i - 1] != '!' && s[i - 1] != '<' && s[i - 1] != '>' && s[i - 1] != '=' && s[i + 1] != '=')
                {
                    throw new MfObjectAnalyzerParserException("Equality comparison should be done using ==, not =.");
                }

                if (s[i] == '(')
                {
                    bracketCount++;
                }
                if (s[i] == ')')
                {
                    bracketCount--;
                }

                /* Outside literal strings the tokens -. +, *, /, ^, : and ; are not allowed */
                if (s[i] == '.' || s[i] == '^' || s[i] == ':' || s[i] == ';' || s[i] == '-' || s[i] == '+' || s[i] == '*' || s[i] == '/')
                {
                    throw new MfObjectAnalyzerParserException("Illegal character outside string literal (" + s[i] + ". Please encode all static values using string literals, e.g., \"100.12\" or \"2018-01-28\".");
                }
            }
            if (bracketCount != 0)
            {
                throw new MfObjectAnalyzerParserException("Bad use of brackets (...).");
            }
        }

        /// <summary>
        /// Expands the new variable assignments into combinations, evaluates each one, and splits
        /// them into satisfying and remaining lists. Returns true if at least one combination
        /// satisfies the expression. Duplicate assignment names throw.
        /// </summary>
        public bool Evaluate(List<VariableValueList> variableValues,
            List<VariableAssignment> newVariableAssignments,
            IContextualFunctionEvaluator evaluatorImpl,
            out List<VariableValueList> satisfyingCombinations,
            out List<VariableValueList> remainingCombinations, bool computeSatisfyingCombinations = true)
        {
            List<string> newAssignmentNames = new List<string>();
            foreach (VariableAssignment newVa in newVariableAssignments)
            {
                if (newAssignmentNames.Contains(newVa.Name))
                {
                    throw new MfObjectAnalyzerParserException("Variable " + newVa.Name + " is ambiguous since defined with multiple assignments.");
                }
                newAssignmentNames.Add(newVa.Name);
            }
            if (variableValues == null)
            {
                variableValues = new List<VariableValueList>();
            }

            // Only variables that the expression references take part in the combinations that get
            // evaluated.
            foreach (VariableAssignment newVa in newVariableAssignments)
            {
                bool match = false;
                foreach (VariableTerm vt in variableTerms)
                {
                    if (vt.Name.Equals(newVa.Name))
                    {
                        match = true;
                        break;
                    }
                }
                if (match)
                {
                    AddNewVariableAssignmentToCombinations(ref variableValues, newVa);
                }
            }

            if (DebugInfo.enabled)
            {
                DebugInfo.AddMsgLine("Combinations:");
                foreach (VariableValueList vvl in variableValues)
                {
                    foreach (VariableValueAssignment va in vvl.assignments)
                    {
                        DebugInfo.AddMsgLine("\t\t[ [" + va.Name + "] [" + (va.ValueOrNull == null ? "null" : va.ValueOrNull.Confidence.ToString()) + "] ]");
                    }
                    DebugInfo.AddMsgLine();
                }
            }

            bool hitOne = false;
            satisfyingCombinations = new List<VariableValueList>();
            remainingCombinations = new List<VariableValueList>();
            foreach (VariableValueList vvl in variableValues)
            {
                if (EvaluateCombination(vvl, evaluatorImpl))
                {
                    satisfyingCombinations.Add(vvl);
                    hitOne = true;
                    continue;
                }
                remainingCombinations.Add(vvl);
            }

            // Variables the expression does not use are expanded into both result lists after
            // evaluation, so every result carries every assignment.
            if (computeSatisfyingCombinations)
            {
                foreach (VariableAssignment newVa in newVariableAssignments)
                {
                    bool isReferenced = false;
                    foreach (VariableTerm vt in variableTerms)
                    {
                        if (vt.Name.Equals(newVa.Name))
                        {
                            isReferenced = true;
                            break;
                        }
                    }
                    if (isReferenced)
                    {
                        continue;
                    }
                    // Expanding an empty list would create a fresh combination, so an empty
                    // result list is left empty; the remaining list is expanded anyway when
                    // nothing was evaluated.
                    if (satisfyingCombinations.Count > 0)
                    {
                        AddNewVariableAssignmentToCombinations(ref satisfyingCombinations, newVa);
                    }

                    if (remainingCombinations.Count > 0 || variableValues.Count == 0)
                    {
                        AddNewVariableAssignmentToCombinations(ref remainingCombinations, newVa);
                    }
                }
            } else
            {
                // Null rather than empty signals that the satisfying list was not requested.
                satisfyingCombinations = null;
            }
            return hitOne;
        }

        /// <summary>
        /// Forms the cross product of the existing combinations with the variable's values. For
        /// example, 2 existing combinations and 3 values give 6. Contextual variables and
        /// single-valued variables are appended to each combination without multiplying.
        /// </summary>
        private void AddNewVariableAssignmentToCombinations(ref List<VariableValueList> combinations, VariableAssignment va)
        {
            int numOfNewVariableValues = va.Values.Count;
            if (va.VariableType == VariableType.ContextualFunctionRefVariable || numOfNewVariableValues == 1)
            {
                if (combinations.Count == 0)
                {
                    VariableValueList vvl = new VariableValueList();
                    combinations.Add(vvl);
                }

                foreach (VariableValueList vvl in combinations)
                {
                    if (va.VariableType == VariableType.ContextualFunctionRefVariable)
                    {
                        vvl.assignments.Add(new VariableValueAssignment(va.Name, null));
                    }
                    else
                    {
                        // With zero values and a regular type, this index throws.
                        vvl.assignments.Add(new VariableValueAssignment(va.Name, va.Values[0]));
                    }
                }
                return;
            }

            if (combinations.Count == 0)
            {
                foreach (MetadataSuggestion mds in va.Values)
                {
                    VariableValueList vvl = new VariableValueList();
                    vvl.assignments.Add(new VariableValueAssignment(va.Name, mds));
                    combinations.Add(vvl);
                }
            }
            else
            {
                var expandedCombinations = new List<VariableValueList>();
                foreach (MetadataSuggestion mds in va.Values)
                {
                    var newCombinations = new List<VariableValueList>();
                    foreach (var existingCombination in combinations)
                    {
                        // Each value gets its own copy of the assignment lists so the combinations
                        // don't share entries.
                        VariableValueList vvl = new VariableValueList();
                        foreach (var assignment in existingCombination.assignments)
                        {
                            vvl.assignments.Add(new VariableValueAssignment(assignment.Name, assignment.ValueOrNull));
                        }
                        newCombinations.Add(vvl);
                    }

                    var currentAssignment = new VariableValueAssignment(va.Name, mds);
                    foreach (var v in newCombinations)
                    {
                        v.assignments.Add(currentAssignment);
                        expandedCombinations.Add(v);
                    }
                }
                combinations = expandedCombinations;
            }
        }
        
        /// <summary>
        /// Evaluates the precompiled expression against a single combination.
        /// </summary>
        private bool EvaluateCombination(VariableValueList combination, IContextualFunctionEvaluator evaluatorImpl)
        {
            string exp = PreCompiledExpressionString;

            FunctionSymbolEvaluator evaluator =
                new FunctionSymbolEvaluator(
                    DebugInfo,
                    combination,
                    exp,
                    stringLiteralTerms,
                    variableTerms,
                    functionTerms);

            var evalResult = evaluator.Evaluate(evaluatorImpl);
            DebugInfo.AddMsgLine("  Eval=" + exp);
            DebugInfo.AddMsgLine("  Eval=" + evalResult);
            return evalResult;
        }
    }
}

namespace OaBoolExpParser
{
    public enum LiteralSpecialOrMdsValueType
    {
        StringLiteral,
        ContextualVariable,
        MetadataSuggestion,
    }
    public enum VariableType
    {
        RegularValueRefVariable,
        ContextualFunctionRefVariable
    }
}
