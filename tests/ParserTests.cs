/*
 * Exercises the boolean expression parser. Parse compiles an expression text. Evaluate then tries
 * every combination of one value per variable, returns whether the expression held, and splits the
 * combinations into satisfying and remaining lists. Holds evaluates an expression over three fixed
 * one-value variables. The tests cover variable tests, logic and print functions, quantifiers over
 * bound value sets, and contextual @ functions passed to an evaluator.
 */
using System.Collections.Generic;
using System.Linq;
using CyviRel.Extensibility.IntelligenceServices;
using MfOaBoolExpParser;
using OaBoolExpParser;
using Xunit;

namespace Enterprise.Tests
{
    public class ParserTests
    {
        /// <summary>
        /// The default confidence 0.5 is what the var_above and var_below cases compare against.
        /// </summary>
        private static MetadataSuggestion Mds(string value, double confidence = 0.5)
        {
            return new MetadataSuggestion { Value = value, Confidence = confidence };
        }

        private static VariableAssignment Var(string name, params MetadataSuggestion[] values)
        {
            var assignment = new VariableAssignment(name);
            foreach (var value in values)
            {
                assignment.AddValue(value);
            }
            return assignment;
        }

        /// <summary>
        /// Evaluates the expression over $org "Acme Oy" (0.9), $other "Acme Ltd" (0.5) and $type
        /// "Invoice" (0.7), one value each.
        /// </summary>
        private static bool Holds(string expression, Parser parser = null, IContextualFunctionEvaluator evaluator = null, params VariableAssignment[] more)
        {
            // A parser passed in is reused, which keeps its debug setting and collected messages.
            parser = parser ?? new Parser();
            parser.Parse(expression);
            var assignments = new List<VariableAssignment> { Var("org", Mds("Acme Oy", 0.9)), Var("other", Mds("Acme Ltd", 0.5)), Var("type", Mds("Invoice", 0.7)) };
            assignments.AddRange(more);
            // The context argument is null, and the satisfying and remaining combinations are
            // discarded.
            return parser.Evaluate(null, assignments, evaluator, out _, out _);
        }

        /// <summary>
        /// Records each call with its expanded arguments and answers true only for a function named
        /// "yes".
        /// </summary>
        private class RecordingEvaluator : IContextualFunctionEvaluator
        {
            public List<(string Name, List<LiteralSpecialOrMdsValue> Arguments)> Calls = new List<(string, List<LiteralSpecialOrMdsValue>)>();

            public bool EvaluateFunction(string functionName, List<LiteralSpecialOrMdsValue> arguments)
            {
                Calls.Add((functionName, arguments));
                return functionName == "yes";
            }
        }

        [Fact]
        public void ParsePrecompilesNestedCallsAndRejectsMalformedExpressions()
        {
            var parser = new Parser();

            // Parse returns the compiled form as text, and an escaped quote inside a string
            // literal is accepted.
            Assert.Equal("F4", parser.Parse("ands(var_eq($type, \"In\\\"voice\"), ors($amount > \"100\", not(var_cont($org, \"Oy\"))))"));
            Assert.Equal("V0<=S0", new Parser().Parse("$a <= \"x\""));
            Assert.Throws<MfObjectAnalyzerParserException>(() => parser.Parse("true()"));
            // Each of these is rejected: a \n escape, an unterminated string, a missing closing
            // bracket, a number instead of a quoted string, and two operators in a row.
            foreach (var bad in new[] { "var_eq($a, \"\\n\")", "var_eq($a, \"x)", "ands(var_eq($a, \"x\")", "var_eq($a, 1.5)", "$a == $b - $c" })
            {
                Assert.Throws<MfObjectAnalyzerParserException>(() => new Parser().Parse(bad));
            }
        }

        [Fact]
        public void EvaluateSplitsCombinationsIntoSatisfyingAndRemaining()
        {
            var parser = new Parser();
            parser.Parse("ands(var_eq($type,\"Invoice\"), ors($amount>\"100\", not(var_cont($org,\"Oy\"))))");
            var assignments = new List<VariableAssignment>
            {
                Var("type", Mds("Invoice"), Mds("Receipt")),
                Var("amount", Mds("150"), Mds("50")),
                Var("org", Mds("Acme Oy"), Mds("Globex Inc.")),
                Var("date", Mds("2020-01-05"), Mds("2021-02-03")),
            };

            // Four variables with two values each give 16 combinations. The amount compares as a
            // number: "50" > "100" is false, so Invoice with 50 holds only with an org that lacks
            // "Oy". Each satisfying triple appears twice, once per date, giving 6, with 10
            // remaining.
            bool held = parser.Evaluate(null, assignments, null, out var satisfying, out var remaining);

            Assert.True(held);
            Assert.Equal(new[] { "Invoice 150 Acme Oy", "Invoice 150 Globex Inc.", "Invoice 50 Globex Inc." },
                satisfying.Select(c => string.Join(" ", c.assignments.Take(3).Select(a => a.ValueOrNull.Value))).Distinct().OrderBy(s => s));
            Assert.Equal((6, 10), (satisfying.Count, remaining.Count));
            // Every combination carries all four variables in input order, the unused date
            // included.
            Assert.All(satisfying.Concat(remaining), c => Assert.Equal(new[] { "type", "amount", "org", "date" }, c.assignments.Select(a => a.Name)));
            // Two variables with the same name are rejected.
            Assert.Throws<MfObjectAnalyzerParserException>(() => new Parser().Evaluate(null, new List<VariableAssignment> { Var("a", Mds("x")), Var("a", Mds("y")) }, null, out _, out _));

            var all = new Parser();
            all.Parse("var_above($a, \"0.6\")");
            // Both values of a have confidence 0.9, above 0.6, so all 2 × 2 combinations hold.
            Assert.True(all.Evaluate(null, new List<VariableAssignment> { Var("a", Mds("Alpha Oy", 0.9), Mds("Beta", 0.9)), Var("b", Mds("Alpha Oy"), Mds("Gamma")) }, null, out satisfying, out remaining));
            Assert.Equal((4, 0), (satisfying.Count, remaining.Count));
            // With no $a at all, nothing holds and both combinations of b end up remaining.
            Assert.False(all.Evaluate(null, new List<VariableAssignment> { Var("b", Mds("Alpha Oy"), Mds("Gamma")) }, null, out satisfying, out remaining));
            Assert.Equal(new[] { "Alpha Oy", "Gamma" }, remaining.Select(c => c.assignments.Single().ValueOrNull.Value));
        }

        [Fact]
        public void VariableFunctionsAndTheirNegations()
        {
            // var_eq holds when the value equals any one of the later arguments, variables
            // included.
            Assert.True(Holds("ands(var_eq($org, \"x\", \"Acme Oy\"), var_eq($org, $type, $org), var_cont($org, \"Oy\"), var_reg($org, \"^A.*y$\"))"));
            // var_above and var_below compare confidences: org's 0.9 against other's 0.5 and the
            // literal 0.8. "9" < "10" holds, so numeric text compares as numbers, while Invoice <
            // Receipt compares as text.
            Assert.True(Holds("ands(var_above($org, $other, \"0.8\"), var_below($other, $type), $type < \"Receipt\", \"9\" < \"10\", $org != $other)"));
            Assert.True(Holds("ands(nvar_eq($org, $type), nvar_cont($type, \"Oy\"), nvar_reg($org, \"^B\"), nvar_below($org, \"0.5\"), nvar_above($other, $type))"));
            Assert.False(Holds("ors(var_eq($org, $type), nvar_eq($org, \"Acme Oy\"), var_above($type, $org))"));
            // The first argument of a variable function must be a variable, unknown names such as
            // var_like fail, and a bare variable cannot stand as a condition.
            Assert.Throws<MfObjectAnalyzerParserException>(() => Holds("var_eq(\"Acme Oy\", $org)"));
            Assert.Throws<MfObjectAnalyzerParserException>(() => Holds("var_like($org, \"x\")"));
            Assert.Throws<MfObjectAnalyzerParserException>(() => Holds("ands($org, true())"));
        }

        [Fact]
        public void LogicalAndPrintFunctions()
        {
            // Parser(true) collects print output in DebugInfo.Msg with CRLF endings. print
            // succeeds, so the ors holds, and \\ and \" in literals are unescaped.
            var parser = new Parser(true);

            Assert.True(Holds("ands(true(), not(false()), ors(false(), print(\"checked \\\\ \\\"it\\\"\")), printvar($org))", parser));
            Assert.Contains("checked \\ \"it\"\r\n$org = Acme Oy\r\n", parser.DebugInfo.Msg);
            Assert.False(Holds("ors(false(), ands(true(), var_eq($org, \"x\")))"));
            // not with two arguments is rejected.
            Assert.Throws<MfObjectAnalyzerParserException>(() => Holds("not(true(), var_eq($org, \"x\"))"));
        }

        [Fact]
        public void QuantifiersParmonadAndAnyFunctionsBindValues()
        {
            const string all = "ands(printvar($org), printvar($other), printvar($type), ";

            // anycont binds $acme to the values containing "Acme", which are Acme Oy and Acme Ltd.
            // The quantifiers then range over that set.
            Assert.True(Holds(all + "anycont(\"acme\", \"Acme\"), allof($acme, var_cont($acme, \"Acme\")), anyof($acme, $acme == \"Acme Ltd\"), noneof($acme, $acme == \"Invoice\"))"));
            // allof fails because Acme Ltd is bound to $acme as well.
            Assert.False(Holds(all + "anyregex(\"acme\", \"^Acme\"), allof($acme, $acme == \"Acme Oy\"))"));
            // anyreg accepts several patterns. anycont with no matching value makes the not hold,
            // and noneof over the empty $none holds.
            Assert.True(Holds(all + "anyreg(\"inv\", \"Invoice\", \"Receipt\"), not(anycont(\"none\", \"Globex\")), noneof($none, true()), allof($type, $type == \"Invoice\"))"));
            // Inside parmonad($org, ...), the body is expected to see $org as the text "param",
            // which anyreg then finds. parmonad over $other does not change $org.
            Assert.True(Holds(all + "parmonad($org, var_eq($org, \"param\")), parmonad($org, anyreg(\"same\", \"param\")), not(parmonad($other, $org == \"param\")))"));
        }

        [Fact]
        public void ContextualFunctionsCallTheGivenEvaluator()
        {
            var evaluator = new RecordingEvaluator();
            // A variable of the contextual reference type has no values and reaches the evaluator
            // by name.
            var contextual = new VariableAssignment("ctx", VariableType.ContextualFunctionRefVariable);

            // $names, bound by anyref to "a" and "b", expands into two contextual arguments. The
            // literal stays a string, $org is passed as its suggestion with no text, and $ctx
            // becomes a contextual argument named "ctx".
            Assert.True(Holds("ands(anyref(\"names\", \"a\", \"b\"), @yes($names, \"lit\", $org, $ctx))", null, evaluator, contextual));
            // The evaluator's answer decides the result, and it answers false for "no".
            Assert.False(Holds("@no($type)", null, evaluator));

            var call = evaluator.Calls[0];
            Assert.Equal("yes", call.Name);
            Assert.Equal(new[] { LiteralSpecialOrMdsValueType.ContextualVariable, LiteralSpecialOrMdsValueType.ContextualVariable, LiteralSpecialOrMdsValueType.StringLiteral, LiteralSpecialOrMdsValueType.MetadataSuggestion, LiteralSpecialOrMdsValueType.ContextualVariable },
                call.Arguments.Select(a => a.Type));
            Assert.Equal(new[] { "a", "b", "lit", null, "ctx" }, call.Arguments.Select(a => a.Text));
            Assert.Equal("Acme Oy", call.Arguments[3].MetadataSuggestion.Value);
            // Without an evaluator, a contextual call throws.
            Assert.Throws<MfObjectAnalyzerParserException>(() => Holds("@yes($org)"));
        }
    }
}
