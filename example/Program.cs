// Example: finds the organizations and dates in a text file with the default configuration and,
// given an expression, evaluates it over them as the variables $organization and $date.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CyviRel.Extensibility.IntelligenceServices;
using CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration;
using CyviRel.ExternalConnectors.Libs.EntityExtractors;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Date;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;
using MfOaBoolExpParser;
using Newtonsoft.Json;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string text;
            try
            {
                text = File.ReadAllText(args[0]);
            }
            catch (Exception)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- <text file> ['<expression>']");
                return 2;
            }

            var configuration = JsonConvert.DeserializeObject<IdolConfiguration>(IdolConfiguration.GetDefaultConfiguration());
            var dateExtractor = new DateExtractor(
                (message, verbosity) => Console.WriteLine("[" + verbosity + "] " + message),
                10,
                Enum.Parse<DateExtractor.DayMonthDateOrder>(configuration.DefaultDateFormat.ToString()),
                configuration.TryProcessing2DigitYears,
                configuration.ConfidenceDefault);

            var organizations = new EntityExtractor().ExtractEntities(text, args[0], CultureInfo.InvariantCulture);
            var dates = dateExtractor.ExtractAnyDates(text, "en", "Date", configuration.ConfidenceDefault);
            foreach (var found in organizations.Concat(dates))
            {
                Console.WriteLine(found.Type + " " + found.Text + " at " +
                    string.Join(", ", found.Occurrences.Select(o => o.Begin + "-" + o.End)) +
                    ", confidence " + found.Confidence.ToString(CultureInfo.InvariantCulture));
            }
            if (args.Length < 2)
            {
                return 0;
            }

            try
            {
                var parser = new Parser();
                parser.Parse(args[1]);
                var assignments = new List<VariableAssignment> { Variable("organization", organizations), Variable("date", dates) };
                bool held = parser.Evaluate(null, assignments, null, out var satisfying, out _);
                Console.WriteLine("The expression " + (held ? "held" : "did not hold") + ".");
                foreach (var combination in satisfying)
                {
                    Console.WriteLine("  " + string.Join(", ", combination.assignments.Select(a => "$" + a.Name + " = " + a.ValueOrNull?.Value)));
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }

        private static VariableAssignment Variable(string name, IEnumerable<EntityAnnotation> annotations)
        {
            var variable = new VariableAssignment(name);
            foreach (var annotation in annotations)
            {
                variable.AddValue(new MetadataSuggestion { Value = annotation.Text, Confidence = annotation.Confidence });
            }
            return variable;
        }
    }
}
