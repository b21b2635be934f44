/*
 * Runs the example program end to end on a temporary file with Console redirected, checking its
 * exit codes and printed output. It expects 0 when the expression is evaluated, 1 for an
 * expression that cannot be parsed and 2 for a missing file.
 */
using System;
using System.IO;
using Xunit;

namespace Enterprise.Tests
{
    public class ExampleTests
    {
        [Fact]
        public void ExamplePrintsTheFileEntitiesAndTheSatisfyingCombinations()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "Acme Oy and Globex Corporation, due 30/04/2024 or 2024-05-31.");
            var output = new StringWriter();
            var error = new StringWriter();
            TextWriter stdout = Console.Out, stderr = Console.Error;
            Console.SetOut(output);
            Console.SetError(error);
            // The console writers are restored and the file deleted even when an assertion fails,
            // so later tests do not write into these buffers.
            try
            {
                Assert.Equal(0, Example.Program.Main(new[] { file, "ands(var_cont($organization, \"Oy\"), $date > \"2024-05-01\")" }));
                Assert.Equal(1, Example.Program.Main(new[] { file, "var_cont($organization" }));
                Assert.Equal(2, Example.Program.Main(new[] { file + ".missing" }));
            }
            finally
            {
                Console.SetOut(stdout);
                Console.SetError(stderr);
                File.Delete(file);
            }

            // Offsets follow the file text: Acme Oy at 0 to 7, Globex Corporation at 12 to 30 and
            // the dates at 36 and 50. The pairing shown has an organization containing "Oy" and a
            // date after 2024-05-01. The trailing "Organization" shows that more output follows.
            Assert.StartsWith(string.Join(Environment.NewLine,
                "Organization Acme Oy at 0-7, confidence 0.9",
                "Organization Globex Corporation at 12-30, confidence 0.8",
                "Date 2024-04-30 at 36-46, confidence 0.8",
                "Date 2024-05-31 at 50-60, confidence 0.8",
                "The expression held.",
                "  $organization = Acme Oy, $date = 2024-05-31",
                "Organization"), output.ToString());
            // The bracket error is written to standard error first, followed by the usage text.
            Assert.StartsWith("Bad use of brackets", error.ToString());
            Assert.Contains("usage:", error.ToString());
        }
    }
}
