/*
 * Exercises DateExtractor on short texts, checking three things for each date found: its ISO form,
 * the raw text it came from and its character offsets. The Extractor helper fixes every
 * constructor argument except the day-month order and the two-digit-year switch, which the tests
 * vary. Values flattens each annotation to its first occurrence for comparison.
 */
using System.Collections.Generic;
using System.Linq;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Date;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;
using Xunit;

namespace Enterprise.Tests
{
    public class DateExtractionTests
    {
        private static DateExtractor Extractor(DateExtractor.DayMonthDateOrder order = DateExtractor.DayMonthDateOrder.Undefined, bool twoDigitYears = false)
        {
            // Logging is discarded. 0.7 is the confidence the specific extractors below are
            // expected to report.
            return new DateExtractor((message, verbosity) => { }, 5, order, twoDigitYears, 0.7, "dates");
        }

        private static IEnumerable<(string, string, int, int)> Values(IEnumerable<EntityAnnotation> dates)
        {
            return dates.Select(d => (d.Text, d.Occurrences[0].Text, d.Occurrences[0].Begin, d.Occurrences[0].End));
        }

        [Fact]
        public void ExtractAnyDatesReadsNumericAndWrittenDates()
        {
            // Offsets follow the raw text: "13/02/2020" starts after the five characters of "Paid
            // " and spans 5 to 15.
            const string text = "Paid 13/02/2020 and 05/06/2020; due 2020-01-05, signed 21st of January 2020.";

            var dates = Extractor().ExtractAnyDates(text, "en", "Date", 0.6);

            // Here the ambiguous 05/06/2020 is expected to be read day-first, next to the
            // unambiguous 13/02/2020. In the next test, with no order set and no such neighbour,
            // the same form yields nothing.
            Assert.Equal(new[]
            {
                ("2020-02-13", "13/02/2020", 5, 15),
                ("2020-06-05", "05/06/2020", 20, 30),
                ("2020-01-05", "2020-01-05", 36, 46),
                ("2020-01-21", "21st of January 2020", 55, 75),
            }, Values(dates));
            Assert.All(dates, d => Assert.Equal(("Date", 0.6), (d.Type, d.Confidence)));
            // The confidence argument 0.6 replaces the 0.7 default. The fifth argument caps the
            // count: 2 gives two dates and 0 gives none.
            Assert.Equal(2, Extractor().ExtractAnyDates(text, "en", "Date", 0, 2).Count);
            Assert.Empty(Extractor().ExtractAnyDates(text, "en", "Date", 0, 0));
        }

        [Fact]
        public void AmbiguousAndTwoDigitDatesFollowTheSettings()
        {
            const string text = "Due 05/06/2020 or 13.02.99";

            Assert.Empty(Extractor().ExtractAnyDates(text, "en", "Date"));
            // Setting an order resolves 05/06/2020. 13.02.99 is only read once two-digit years are
            // allowed, and then as 1999.
            Assert.Equal(new[] { "2020-05-06" }, Extractor(DateExtractor.DayMonthDateOrder.MonthBeforeDay).ExtractAnyDates(text, "en", "Date").Select(d => d.Text));
            Assert.Equal(new[] { "2020-06-05", "1999-02-13" }, Extractor(DateExtractor.DayMonthDateOrder.DayBeforeMonth, true).ExtractAnyDates(text, "en", "Date").Select(d => d.Text));
        }

        [Fact]
        public void ExtractAnyDatesReadsWrittenDatesInTheDocumentLanguage()
        {
            const string finnish = "Allekirjoitettu 21. kesäkuuta 2020 ja 1. heinakuuta 2021, maksu 3. jouluk. 2021.";
            const string english = "Signed March 3, 2021 and 5 Sept 2022, not 5 Smarch 2022.";

            Assert.Equal(new[] { "2020-06-21", "2021-07-01", "2021-12-03" }, Extractor().ExtractAnyDates(finnish, "fi", "Date").Select(d => d.Text));
            // A Swedish language code still finds the English written dates, and the made-up month
            // "Smarch" is not taken. The expected order is not the order of the text.
            Assert.Equal(new[] { "2022-09-05", "2021-03-03" }, Extractor().ExtractAnyDates(english, "sv", "Date").Select(d => d.Text));
        }

        [Fact]
        public void TheSpecificDateExtractorsNormalizeTheirFormats()
        {
            var extractor = Extractor();

            // Spaces around the dots are accepted and stay in the recorded text, which spans 4 to
            // 16.
            var finnish = extractor.ExtractFinnishDates("Pvm 1 . 2 . 2020", "Date");
            Assert.Equal(new[] { ("2020-02-01", "1 . 2 . 2020", 4, 16) }, Values(finnish));
            Assert.Equal(("Date", 0.7), (finnish[0].Type, finnish[0].Confidence));
            Assert.Equal(new[] { ("2021-05-05", "5. toukokuuta 2021", 0, 18) }, Values(extractor.ExtractWrittenFinnishDates("5. toukokuuta 2021", "Date")));
            // Only the month-first form is taken; 31/12/2020 has no valid month-first reading.
            Assert.Equal(new[] { ("2020-12-31", "12/31/2020", 3, 13) }, Values(extractor.ExtractLongUsDates("On 12/31/2020, 31/12/2020", "Date")));
            Assert.Equal(new[] { ("2014-11-01", "1st November 2014", 0, 17) }, Values(extractor.ExtractLooseUsDates("1st November 2014", "Date")));
        }
    }
}
