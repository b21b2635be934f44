/*
 * Runs IdolEductionRunner against a small tab-separated grammar written at test time, using the
 * Eduction tool under the test's base directory. Only the requested entity should come back, with
 * character offsets, the runner's confidence and its source name. A second call names a missing
 * grammar file and must give an empty result and a logged exit code instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Eduction;
using Xunit;

namespace Enterprise.Tests
{
    public class EductionRunnerTests
    {
        [Fact]
        public void RunnerReturnsTheConfiguredEntitiesMatchesWithCharacterOffsets()
        {
            var log = new List<string>();
            string grammar = Path.Combine(AppContext.BaseDirectory, "runner_test_grammar.txt");
            // Each line pairs an entity name with a pattern. The number rule is written but not
            // requested, so its match on "12" must not appear.
            File.WriteAllText(grammar, "org/fi\t\\p{Lu}\\p{L}+ Oy\nnumber\t\\d+\n");
            var runner = new IdolEductionRunner((message, verbosity) => log.Add(message), 30, 0.6, "grammar")
            {
                ResolvedGrammarInfoExtractorToolPath = Path.Combine(AppContext.BaseDirectory, "Eduction"),
            };
            try
            {
                var result = runner.GetIdolResultUsingGrammars(
                    new IdolEductionInvocationConfiguration { GrammarFiles = { grammar }, Entities = { "org/fi" } }, "()", "Hyvä Oy ja Ääni Oy, 12");
                var failed = runner.GetIdolResultUsingGrammars(
                    new IdolEductionInvocationConfiguration { GrammarFiles = { "missing.txt" }, Entities = { "org/fi" } }, "", "Hyvä Oy");

                Assert.Equal(new[] { "org/fi" }, result.Keys);
                // Offsets count characters: "Hyvä Oy" spans 0 to 7, and " ja " moves "Ääni Oy" to
                // 11 to 18.
                Assert.Equal(new[] { ("Hyvä Oy", 0, 7), ("Ääni Oy", 11, 18) },
                    result["org/fi"].Select(a => (a.Text, a.Occurrences[0].Begin, a.Occurrences[0].End)));
                Assert.All(result["org/fi"], a => Assert.Equal(("org/fi", 0.6, "grammar"), (a.Type, a.Confidence, a.Occurrences[0].Sources[0].Source)));
                Assert.Empty(failed);
                Assert.Contains(log, l => l.StartsWith("Grammar file rule process exited with code"));
            }
            finally
            {
                // The grammar file is deleted even when an assertion fails.
                File.Delete(grammar);
            }
        }
    }
}
