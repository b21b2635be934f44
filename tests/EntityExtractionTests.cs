/*
 * Tests the entity-extraction building blocks, each called directly: the organization extractor,
 * the regular-expression matcher with its options, the value normalizer and the word-level phrase
 * state machine. It also covers merging of repeated annotations, relevance and person-confidence
 * scoring, and the text utilities. Log messages are collected with their level, so tests can
 * assert on warnings and errors that the code reports instead of throwing.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CyviRel.ExternalConnectors.Libs.EntityExtractors;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Normalization;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Person;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.PhraseMatch;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Utils;
using CyviRel.SimpleLog;
using Xunit;

namespace Enterprise.Tests
{
    public class EntityExtractionTests
    {
        private readonly List<string> log = new List<string>();

        /// <summary>
        /// Each message is stored as "Level: message". This is why the unknown-code warning below
        /// shows "Warning" twice.
        /// </summary>
        private void Log(string message, VerbosityOptions verbosity) => log.Add(verbosity + ": " + message);

        /// <summary>
        /// Builds an annotation of type T whose end offset is the begin plus the text length.
        /// </summary>
        private static EntityAnnotation Annotation(string text, int begin, double confidence, string source = "s")
        {
            return new EntityAnnotation(text, "T", source, begin, begin + text.Length, confidence);
        }

        [Fact]
        public void ExtractEntitiesFindsMergedOrganizationsWithOffsetsConfidenceAndRelevance()
        {
            const string text = "Agreement between Acme Oy and Globex Corporation.\nAcme Oy pays Initech Inc. monthly.";

            // Acme Oy occurs at 18 and again at 50, after the newline. The two are expected to
            // merge into one annotation holding both occurrences.
            var found = new EntityExtractor { SourceName = "org" }.ExtractEntities(text, "letter.txt", CultureInfo.InvariantCulture);

            Assert.Equal(new[] { "Acme Oy", "Globex Corporation", "Initech Inc." }, found.Select(a => a.Text));
            Assert.All(found, a => Assert.Equal("Organization", a.Type));
            Assert.Equal(new[] { (18, 25), (50, 57) }, found[0].Occurrences.Select(o => (o.Begin, o.End)));
            Assert.Equal("org", found[0].Occurrences[0].Sources.Single().Source);
            Assert.Equal(new[] { 0.9, 0.8, 0.8 }, found.Select(a => a.Confidence));
            // The expected relevance of the repeated entity is one minus its first offset over the
            // text length: 1 - 18/84.
            Assert.Equal(1 - 18.0 / text.Length, found[0].Relevance, 6);
            Assert.Equal(0.1, found[2].Relevance);
            // With organizations switched off nothing is found, and an empty file name and a null
            // culture are accepted.
            Assert.Empty(new EntityExtractor { ExtractOrganizations = false }.ExtractEntities(text, "", null));
        }

        [Fact]
        public void RegularExpressionMatcherAppliesNormalizationBlacklistAndMatchLimit()
        {
            var matcher = new RegularExpressionMatcher(Log, "rules") { DefaultConfidence = 0.6 };
            // Every match normalizes to "Yes", so the blacklist entry B2 can only be caught on the
            // matched text. The limit of two is then filled by A1 and C3, which leaves D4 out.
            var options = new EntityExtractionOptions { NormalizationCode = NormalizationCode.BooleanAsTrueIfNotEmpty, Blacklist = new[] { "B2" }, MatchLimit = 2 };

            // Offsets are positions in the input; for example, C3 spans 6 to 8.
            var found = matcher.FindMatches(@"\b(?<value>[A-Z]\d)\b", "A1 B2 C3 D4", "Code", options);

            Assert.Equal(new[] { ("Yes", "A1", 0, 2), ("Yes", "C3", 6, 8) }, found.Select(a => (a.Text, a.Occurrences[0].Text, a.Occurrences[0].Begin, a.Occurrences[0].End)));
            Assert.All(found, a => Assert.Equal(0.6, a.Confidence));
            Assert.Empty(matcher.FindMatches(@"(?<value>\d", "1", "Code"));   // a bad pattern is logged, not thrown
            Assert.Contains(log, l => l.StartsWith("Error: Error while trying to evaluate regexp"));

            // AnnotateIfMatched emits the given fixed text instead of the match. It has no
            // position (begin -1) and takes its confidence from the options.
            var fixedValue = matcher.AnnotateIfMatched(@"invoice", "an invoice", "Invoice", "DocType", new EntityExtractionOptions { Confidence = 0.9 });
            Assert.Equal(("Invoice", -1, 0.9), (fixedValue.Single().Text, fixedValue.Single().Occurrences[0].Begin, fixedValue.Single().Confidence));
            // The blacklist applies to the fixed text, and a pattern that does not match yields
            // nothing.
            Assert.Empty(matcher.AnnotateIfMatched(@"invoice", "an invoice", "Invoice", "DocType", new EntityExtractionOptions { Blacklist = new[] { "Invoice" } }));
            Assert.Empty(matcher.AnnotateIfMatched(@"receipt", "an invoice", "Receipt", "DocType"));
        }

        [Fact]
        public void NormalizerHandlesEachCode()
        {
            var normalizer = new Normalizer(Log);

            // Codes come either as NormalizationCode values or as strings with a bracketed
            // parameter. Examples are an explicit dd/MM/yy pattern, and ISODate, which here drops
            // the time part.
            Assert.Equal("2020-03-03", normalizer.NormalizeValue("March 3rd, 2020", NormalizationCode.DateEnUs, CultureInfo.InvariantCulture));
            Assert.Equal("2020-02-01", normalizer.NormalizeValue("1.2.2020", NormalizationCode.DateFi, CultureInfo.InvariantCulture));
            Assert.Equal("2020-02-01", normalizer.NormalizeValue("01/02/20", "Date(;dd/MM/yy)", CultureInfo.InvariantCulture));
            Assert.Equal("2020-01-05", normalizer.NormalizeValue("2020/01/05T10:00", "Date(ISODate)", CultureInfo.InvariantCulture));
            // An unreadable Finnish date gives null. The cases below that are not converted return
            // their input unchanged instead.
            Assert.Null(normalizer.NormalizeValue("not a date", NormalizationCode.DateFi, CultureInfo.InvariantCulture));
            Assert.Equal("Yes", normalizer.NormalizeValue("x", NormalizationCode.BooleanAsTrueIfNotEmpty, null));
            Assert.Equal("", normalizer.NormalizeValue("", NormalizationCode.BooleanAsTrueIfNotEmpty, null));
            // Integer and Real keep the text as given, surrounding spaces and the decimal comma
            // included.
            Assert.Equal(" 42 ", normalizer.NormalizeValue(" 42 ", NormalizationCode.Integer, null));
            Assert.Equal("1,5", normalizer.NormalizeValue("1,5", NormalizationCode.Real, null));
            Assert.Equal("5 March 2024", normalizer.NormalizeValue("5 March 2024", NormalizationCode.Date, CultureInfo.InvariantCulture));
            // The abbreviated month followed by a dot is not converted and comes back as is.
            Assert.Equal("Mar. 3, 2020", normalizer.NormalizeValue("Mar. 3, 2020", NormalizationCode.DateEnUs, CultureInfo.InvariantCulture));
            Assert.Equal("abc", normalizer.NormalizeValue("abc", "Colour", null));
            // An unknown code returns its input and logs a warning.
            Assert.Contains("Warning: Warning: Unknown normalization method (Colour) called.", log);
        }

        [Fact]
        public void PhraseStateMachineFindsAddedPhrases()
        {
            var machine = new PhraseStateMachine();
            machine.AddPhrase("doc1", "Acme Oy", "Organization", 1.0);
            // Adding the second phrase is expected to return entries for both phrases. The earlier
            // phrase keeps only doc1's weight.
            var shared = machine.AddPhrase("doc2", "Acme Group Oy", "Organization", 0.5);

            Assert.Equal(new[] { "Acme Oy", "Acme Group Oy" }, shared.Keys.OrderBy(k => k.Length));
            Assert.Equal(new Dictionary<string, double> { { "doc1", 1.0 } }, shared["Acme Oy"].WeightByDocumentId);
            // Matching ignores case. Each match reports the stored spelling as its output and the
            // text as found: "ACME oy" spans 8 to 15.
            var matches = machine.FindMatches("Paid to ACME oy and to Acme Group Oy");
            Assert.Equal(new[] { ("Acme Oy", "ACME oy", 8, 15), ("Acme Group Oy", "Acme Group Oy", 23, 36) },
                matches.Select(m => (m.OutputText, m.MatchedText, m.StartIndex, m.EndIndex)));

            var cased = new PhraseStateMachine();
            cased.AddPhrase("d", "Star Bank", "Organization", 1.0);
            cased.AddPhrase("d", "BANK Account", "Organization", 1.0);
            // Two matches that overlap on "bank" are both reported, each in its stored spelling.
            Assert.Equal(new[] { "Star Bank", "BANK Account" }, cased.FindMatches("star bank account").Select(m => m.OutputText));

            var nested = new PhraseStateMachine();
            foreach (var phrase in new[] { "bank card fee", "star bank", "north star bank", "the north star bank card offer" })
            {
                nested.AddPhrase("d", phrase, "Organization", 1.0);
            }
            // Only phrases present in the text are found. "star bank", which lies inside "north
            // star bank", is not reported, while "bank card fee", which only overlaps it, is.
            Assert.Equal(new[] { ("north star bank", 4, 19), ("bank card fee", 15, 28) },
                nested.FindMatches("the north star bank card fee").Select(m => (m.OutputText, m.StartIndex, m.EndIndex)));
        }

        [Fact]
        public void PhraseStateMachineBulkLoadFollowsFailureLinksOnceCalculated()
        {
            // Loads both phrases in bulk mode and computes failure links only when asked.
            PhraseStateMachine Load(bool calculate)
            {
                var machine = new PhraseStateMachine();
                machine.SetBulkLoad();
                machine.AddPhrase("d", "north star bank", "Organization", 1.0, true);
                machine.AddPhrase("d", "star bank", "Organization", 1.0, true);
                if (calculate)
                {
                    machine.CalcFailureAfterBulkLoad();
                }
                return machine;
            }

            var loaded = Load(true);
            // Nodes are words: root, north, north star, north star bank, star and star bank make
            // six nodes, joined by five edges.
            Assert.Equal((6, 5), (loaded.GetNodeCount(), loaded.GetEdgeCount()));
            // With failure links, the repeated "north" still leads into the long phrase, found at
            // 6 to 21. Without the calculation, only "star bank" at 12 to 21 is found.
            Assert.Equal(new[] { ("north star bank", "north star bank", 6, 21) }, loaded.FindMatches("north north star bank").Select(m => (m.OutputText, m.MatchedText, m.StartIndex, m.EndIndex)));
            Assert.Equal(new[] { ("star bank", "star bank", 12, 21) }, Load(false).FindMatches("north north star bank").Select(m => (m.OutputText, m.MatchedText, m.StartIndex, m.EndIndex)));
        }

        [Fact]
        public void MergerCollapsesRepeatsAndRelevanceFollowsPosition()
        {
            var input = new List<EntityAnnotation>
            {
                Annotation("Globex  Oy", 50, 0.5),
                Annotation("ACME OY", 10, 0.4, "a"),
                Annotation("Acme Oy", 10, 0.7, "b"),
                Annotation("acme oy", 95, 0.6),
            };

            // The key lowercases the text, so the three Acme spellings merge. The double space in
            // "Globex  Oy" is expected to collapse to one.
            var merged = new DefaultMerger<EntityAnnotation>(o => o.Text.ToLowerInvariant()).Merge(input);
            new RelevanceCalculator<EntityAnnotation>().CalculateRelevance(new string(' ', 100), merged);

            // The merged entity keeps the first spelling in the input, "ACME OY".
            Assert.Equal(new[] { "ACME OY", "Globex Oy" }, merged.Select(a => a.Text));
            Assert.Equal(new[] { 10, 95 }, merged[0].Occurrences.Select(o => o.Begin));
            // The two annotations at offset 10 become one occurrence that lists both sources. That
            // occurrence and the entity both take the higher confidence, 0.7.
            Assert.Equal(new[] { "a", "b" }, merged[0].Occurrences[0].Sources.Select(s => s.Source));
            Assert.Equal((0.7, 0.7), (merged[0].Occurrences[0].Confidence, merged[0].Confidence));
            Assert.Single(input[1].Occurrences);      // the input is not changed
            // Acme Oy starts at offset 10 of 100 characters: 1 - 10/100 = 0.9.
            Assert.Equal(0.9, merged[0].Relevance, 6);
            Assert.Equal(0.1, merged[1].Relevance);
            var late = new List<EntityAnnotation> { Annotation("x", 90, 1) };
            new RelevanceCalculator<EntityAnnotation>().CalculateRelevance(new string(' ', 100), late);
            // A lone entity at offset 90 is also expected to get 0.9.
            Assert.Equal(0.9, late[0].Relevance, 6);
        }

        [Fact]
        public void PersonConfidenceUsesGraylistLengthAndTitlePrefix()
        {
            const string text = "Mary Smith met Dr. Pekka Virtanen and John Ronald Tolkien and Bob.";
            var people = new List<EntityAnnotation>
            {
                Annotation("Mary Smith", 0, 0.5),
                Annotation("Pekka Virtanen", 19, 0.5),
                Annotation("John Ronald Tolkien", 38, 0.5),
                Annotation("Bob", 62, 0.5),
            };

            // Confidences are set in place on the given list.
            new PersonConfidenceCalculator<EntityAnnotation>().CalculateConfidence(text, people);

            // From the same starting 0.5, the expected scores are: a two-word name 0.9, a name
            // after the title "Dr." 0.95, three words 0.6 and a single word 0.25.
            Assert.Equal(new[] { 0.9, 0.95, 0.6, 0.25 }, people.Select(p => p.Confidence), new ToleranceComparer());
        }

        [Fact]
        public void EntityExtractorUtilsPreparesAndTokenizesText()
        {
            // Typographic quotes, the U+2010 hyphen and the ellipsis become ASCII, and CRLF
            // becomes LF. The no-break space next to a normal space leaves a single space.
            Assert.Equal("Acme's \"new\" line\nsecond - part...", EntityExtractorUtils.PreProcessText("Acme\u2019s \u201Cnew\u201D\u00A0 line\r\nsecond \u2013 part\u2026".Replace('\u2013', '\u2010')));
            Assert.Equal("", EntityExtractorUtils.PreProcessText(null));
            // Tokenize splits on spaces, commas, pipes and newlines and drops empty pieces.
            Assert.Equal(new[] { "a", "b", "c" }, EntityExtractorUtils.Tokenize("  a, b|c \n"));
            Assert.Empty(EntityExtractorUtils.Tokenize(" "));
            var normalize = EntityExtractorUtils.GetStringNormalizer();
            // "The Acme,\r\nInc." becomes "acmeinc": the leading "The", the punctuation and the
            // whitespace are gone and the text is lowercased. Diacritics are stripped too, so
            // "Hyvä" becomes "hyva".
            Assert.Equal("acmeinc", normalize("The Acme,\r\nInc."));
            Assert.Equal("hyvaoy", normalize("Hyvä Oy"));
            // Begin 14 is the "S" of Smith, and the two tokens before it come back in text order.
            // Asking for more tokens than exist returns the ones there are.
            Assert.Equal(new[] { "Dr.", "John" }, EntityExtractorUtils.GetPreviousNTokens("Met, Dr. John Smith", new EntityAnnotationOccurrence { Begin = 14 }, 2));
            Assert.Equal(new[] { "Dr." }, EntityExtractorUtils.GetPreviousNTokens("Dr. Smith", new EntityAnnotationOccurrence { Begin = 4 }, 3));
            // When there is no token before the start, the result is null, not an empty array.
            Assert.Null(EntityExtractorUtils.GetPreviousNTokens("Smith", new EntityAnnotationOccurrence { Begin = 0 }, 1));
        }

        /// <summary>
        /// Compares doubles within 1e-9. The constant hash keeps values that are equal within
        /// tolerance from hashing apart.
        /// </summary>
        private class ToleranceComparer : IEqualityComparer<double>
        {
            public bool Equals(double x, double y) => System.Math.Abs(x - y) < 1e-9;
            public int GetHashCode(double obj) => 0;
        }
    }
}
