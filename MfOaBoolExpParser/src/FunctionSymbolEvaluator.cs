//; -*- mode: c#;-*-
using CyviRel.Extensibility.IntelligenceServices;
using OaBoolExpParser;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace MfOaBoolExpParser
{
    /// <summary>
    /// Evaluates a precompiled expression (tokens S&lt;n&gt;, V&lt;n&gt;, F&lt;n&gt; and
    /// comparisons between them) for one combination of variable values.
    /// </summary>
    class FunctionSymbolEvaluator : SymbolEvaluator
    {
        private readonly List<StringLiteralTerm> stringLiteralTerms;
        private readonly List<VariableTerm> variableTerms;
        private readonly List<FunctionTerm> functionTerms;
        /// <summary>
        /// Set on each Evaluate call; it may be null until a contextual function is reached.
        /// </summary>
        private IContextualFunctionEvaluator contextualEvaluator;

        /// <summary>
        /// key: variable name, value: the regular values bound to it by allof/anyof/noneof or the
        /// any* functions; a bound name hides the combination's assignment.
        /// </summary>
        private readonly Dictionary<string, List<MetadataSuggestion>> boundValues = new Dictionary<string, List<MetadataSuggestion>>();

        /// <summary>
        /// key: variable name, value: the names bound to it by anyref.
        /// </summary>
        private readonly Dictionary<string, List<string>> boundNames = new Dictionary<string, List<string>>();

        /// <summary>
        /// What the literal "param" stands for inside parmonad; null outside it.
        /// </summary>
        private string param;

        public FunctionSymbolEvaluator(
            DebugInfo debugInfo,
            VariableValueList combination,
            string encodedExpression,
            List<StringLiteralTerm> stringLiteralTerms,
            List<VariableTerm> variableTerms,
            List<FunctionTerm> functionTerms)
            : base(debugInfo, combination, encodedExpression)
        {
            this.stringLiteralTerms = stringLiteralTerms;
            this.variableTerms = variableTerms;
            this.functionTerms = functionTerms;
        }

        public bool Evaluate(IContextualFunctionEvaluator evaluatorImpl)
        {
            contextualEvaluator = evaluatorImpl;
            // The whole encoded expression must itself be one term, a function token or a single
            // comparison.
            return EvaluateTerm(EncodedExpression);
        }

        /// <summary>
        /// A term is a function token ("F2"), a contextual function token ("@F2") or a comparison
        /// ("V0==S1").
        /// </summary>
        private bool EvaluateTerm(string term)
        {
            bool contextual = term.StartsWith("@");
            int? function = Token(contextual ? term.Substring(1) : term, 'F');
            if (function != null)
            {
                return contextual
                    ? EvaluateContextualFunction(functionTerms[function.Value])
                    : EvaluateFunction(functionTerms[function.Value]);
            }

            var infix = GetInfixSymbols(term);
            // The comparison must cover the whole term, so "V0==S1" passes but anything around it
            // throws.
            if (infix.Count == 1 && infix[0].Start == 0 && infix[0].Length == term.Length)
            {
                return Compare(infix[0]);
            }
            throw new MfObjectAnalyzerParserException("Bad term (" + term + "); was expecting a function call or a comparison.");
        }

        /// <summary>
        /// Returns the index of a term that is exactly one token of the given letter, else null.
        /// </summary>
        private int? Token(string term, char tokenLetter)
        {
            var symbols = GetPrefixSymbols(term, tokenLetter);
            // The length check rejects a bare letter such as "F"; "V12" gives 12.
            if (symbols.Count == 1 && symbols[0].Start == 0 && symbols[0].Length == term.Length && term.Length > 1)
            {
                return int.Parse(term.Substring(1));
            }
            return null;
        }

        private int Expect(string term, char tokenLetter, FunctionTerm function)
        {
            return Token(term, tokenLetter) ?? throw BadArguments(function);
        }

        private static MfObjectAnalyzerParserException BadArguments(FunctionTerm function)
        {
            return new MfObjectAnalyzerParserException("Bad arguments for function " + function.Name + ".");
        }

        /// <summary>
        /// The literal's text with its escapes undone; inside parmonad, "param" gives the
        /// parameter's value.
        /// </summary>
        private string Literal(int index)
        {
            // A doubled backslash becomes one backslash and a backslash before a quote becomes the
            // quote.
            string text = Regex.Replace(stringLiteralTerms[index].Value, @"\\([\\""])", "$1");
            // Outside parmonad the literal "param" stays as written.
            return text == "param" && param != null ? param : text;
        }

        /// <summary>
        /// The variable's value: the first value bound to it, else its first assignment by name.
        /// </summary>
        private MetadataSuggestion ValueOf(int index)
        {
            string name = variableTerms[index].Name;
            // A name bound to an empty list, as left by an any* function with no match, gives null
            // here and throws; it does not fall back to the assignment.
            var value = boundValues.TryGetValue(name, out var bound)
                ? bound.FirstOrDefault()
                : VarValueAssignments.FindAssingmentByName(name).ValueOrNull;
            return value ?? throw new MfObjectAnalyzerParserException("Variable $" + name + " has no regular value.");
        }

        private List<MetadataSuggestion> ValuesOf(string name)
        {
            return boundValues.TryGetValue(name, out var bound)
                ? bound
                : VarValueAssignments.assignments.Where(a => a.Name.Equals(name) && a.ValueOrNull != null).Select(a => a.ValueOrNull).ToList();
        }

        private bool EvaluateWithBinding(string name, MetadataSuggestion value, string term)
        {
            // The old binding is restored in finally, so nested quantifiers over one name and
            // thrown exceptions leave the outer binding intact.
            boundValues.TryGetValue(name, out var previous);
            boundValues[name] = new List<MetadataSuggestion> { value };
            try
            {
                return EvaluateTerm(term);
            }
            finally
            {
                if (previous == null)
                {
                    boundValues.Remove(name);
                }
                else
                {
                    boundValues[name] = previous;
                }
            }
        }

        /// <summary>
        /// Equality compares text; order is numeric where both sides are numbers, else ordinal.
        /// </summary>
        private bool Compare(InfixFunctionSymbol symbol)
        {
            string left = symbol.Lhs[0] == 'S' ? Literal(symbol.LeftRef) : ValueOf(symbol.LeftRef).Value;
            string right = symbol.Rhs[0] == 'S' ? Literal(symbol.RightRef) : ValueOf(symbol.RightRef).Value;
            // Numbers order by value, so "10" > "9" holds where ordinal order says otherwise;
            // equality stays textual, so with "1.0" and "1" both "<=" and ">=" are true while "=="
            // is false.
            int order = double.TryParse(left, NumberStyles.Float, CultureInfo.InvariantCulture, out double l) &&
                double.TryParse(right, NumberStyles.Float, CultureInfo.InvariantCulture, out double r)
                ? l.CompareTo(r)
                : string.CompareOrdinal(left, right);
            switch (symbol.Op)
            {
                case "==": return left == right;
                case "!=": return left != right;
                case "<": return order < 0;
                case "<=": return order <= 0;
                case ">": return order > 0;
                // Any operator other than the five above is treated as ">=".
                default: return order >= 0;
            }
        }

        private bool EvaluateFunction(FunctionTerm function)
        {
            // "f()" precompiles to one empty argument.
            var args = function.termReferences.Where(a => a.Length > 0).ToList();
            switch (function.Name)
            {
                case "true":
                case "false":
                    if (args.Count != 0) throw BadArguments(function);
                    return function.Name == "true";
                case "not":
                    if (args.Count != 1) throw BadArguments(function);
                    return !EvaluateTerm(args[0]);
                case "ands":
                    // All and Any stop early, so later arguments, with their prints and any*
                    // bindings, may never run; "ands" with no arguments is true and "ors" is
                    // false.
                    return args.All(EvaluateTerm);
                case "ors":
                    return args.Any(EvaluateTerm);
                case "print":
                    if (args.Count != 1) throw BadArguments(function);
                    debugInfo.AddMsgLine(Literal(Expect(args[0], 'S', function)));
                    return true;
                case "printvar":
                    if (args.Count != 1) throw BadArguments(function);
                    int printed = Expect(args[0], 'V', function);
                    debugInfo.AddMsgLine("$" + variableTerms[printed].Name + " = " + ValueOf(printed).Value);
                    return true;
                case "allof":
                case "anyof":
                case "noneof":
                {
                    if (args.Count != 2) throw BadArguments(function);
                    string name = variableTerms[Expect(args[0], 'V', function)].Name;
                    // The sequence is lazy and stops at the first deciding value; over no values
                    // allof and noneof are true and anyof is false.
                    var results = ValuesOf(name).Select(v => EvaluateWithBinding(name, v, args[1]));
                    return function.Name == "allof" ? results.All(x => x) : function.Name == "anyof" ? results.Any(x => x) : !results.Any(x => x);
                }
                case "parmonad":
                {
                    if (args.Count != 2) throw BadArguments(function);
                    string previous = param;
                    // The variable is read before param changes, and the old param comes back
                    // afterwards, so nested parmonad calls restore their outer value.
                    param = ValueOf(Expect(args[0], 'V', function)).Value;
                    try
                    {
                        return EvaluateTerm(args[1]);
                    }
                    finally
                    {
                        param = previous;
                    }
                }
                case "anyreg":
                case "anycont":
                case "anyregex":
                case "anyref":
                {
                    if (args.Count < 2) throw BadArguments(function);
                    // Every argument must be a string literal; the first names the variable to
                    // bind, the rest are the values, substrings or patterns.
                    var literals = args.Select(a => Literal(Expect(a, 'S', function))).ToList();
                    var strings = literals.Skip(1).ToList();
                    if (function.Name == "anyref")
                    {
                        // Always true, and this binding, like those below, is never removed, so it
                        // lasts for the rest of the evaluation.
                        boundNames[literals[0]] = strings;
                        return true;
                    }
                    // Values of every assignment are searched, whatever variable they belong to.
                    var regularValues = VarValueAssignments.assignments.Select(a => a.ValueOrNull).Where(v => v != null);
                    var matching = regularValues.Where(v =>
                        function.Name == "anyreg" ? strings.Contains(v.Value) :
                        function.Name == "anycont" ? strings.Any(s => v.Value.Contains(s)) :
                        strings.Any(s => Regex.IsMatch(v.Value, s))).ToList();
                    // The old binding is replaced even when nothing matches, and a later read of
                    // this name then throws.
                    boundValues[literals[0]] = matching;
                    return matching.Count > 0;
                }
            }
            if (function.Name.StartsWith("nvar_"))
            {
                // "nvar_eq" becomes "var_eq" and its result is negated.
                return !EvaluateVariableFunction(function.Name.Substring(1), args, function);
            }
            if (function.Name.StartsWith("var_"))
            {
                return EvaluateVariableFunction(function.Name, args, function);
            }
            throw new MfObjectAnalyzerParserException("Unknown function " + function.Name + ".");
        }

        /// <summary>
        /// var_eq, var_cont, var_reg, var_below and var_above: the first argument is the variable,
        /// the others what it is checked against.
        /// </summary>
        private bool EvaluateVariableFunction(string name, List<string> args, FunctionTerm function)
        {
            if (args.Count < 2) throw BadArguments(function);
            var value = ValueOf(Expect(args[0], 'V', function));
            var others = args.Skip(1).ToList();
            switch (name)
            {
                case "var_eq":
                    // When every other argument is a variable, the result is true if any two
                    // values match, including two of the others, e.g. "a","b","a" gives true.
                    if (others.All(a => Token(a, 'V') != null))
                    {
                        var texts = args.Select(a => ValueOf(Token(a, 'V').Value).Value).ToList();
                        return texts.Distinct().Count() < texts.Count;
                    }
                    return others.Any(a => Literal(Expect(a, 'S', function)) == value.Value);
                case "var_cont":
                    return others.Any(a => value.Value.Contains(Literal(Expect(a, 'S', function))));
                case "var_reg":
                    return others.Any(a => Regex.IsMatch(value.Value, Literal(Expect(a, 'S', function))));
                case "var_below":
                case "var_above":
                    // Thresholds come from variable confidences or from literals read in invariant
                    // culture; a literal that is not a number throws.
                    var confidences = others.Select(a => Token(a, 'V') is int v
                        ? ValueOf(v).Confidence
                        : double.Parse(Literal(Expect(a, 'S', function)), CultureInfo.InvariantCulture)).ToList();
                    // Both tests are strict and must hold against every threshold.
                    return name == "var_below" ? confidences.All(c => value.Confidence < c) : confidences.All(c => value.Confidence > c);
            }
            throw new MfObjectAnalyzerParserException("Unknown function " + function.Name + ".");
        }

        /// <summary>
        /// Calls the caller's evaluator with the literals' text, the contextual variables' names
        /// and the regular variables' suggestions.
        /// </summary>
        private bool EvaluateContextualFunction(FunctionTerm function)
        {
            if (contextualEvaluator == null)
            {
                throw new MfObjectAnalyzerParserException("No evaluator was given for the contextual function @" + function.Name + ".");
            }
            var values = new List<LiteralSpecialOrMdsValue>();
            foreach (var arg in function.termReferences.Where(a => a.Length > 0))
            {
                if (Token(arg, 'S') is int literal)
                {
                    values.Add(new LiteralSpecialOrMdsValue(Literal(literal)));
                    continue;
                }
                int variable = Expect(arg, 'V', function);
                string name = variableTerms[variable].Name;
                // An anyref binding comes first; it passes names, not values.
                if (boundNames.TryGetValue(name, out var names))
                {
                    values.AddRange(names.Select(n => new LiteralSpecialOrMdsValue(n, LiteralSpecialOrMdsValueType.ContextualVariable)));
                }
                else if (!boundValues.ContainsKey(name) && VarValueAssignments.FindAssingmentByName(name).ValueOrNull == null)
                {
                    values.Add(new LiteralSpecialOrMdsValue(name, LiteralSpecialOrMdsValueType.ContextualVariable));
                }
                else
                {
                    values.Add(new LiteralSpecialOrMdsValue(ValueOf(variable)));
                }
            }
            return contextualEvaluator.EvaluateFunction(function.Name, values);
        }
    }
}
