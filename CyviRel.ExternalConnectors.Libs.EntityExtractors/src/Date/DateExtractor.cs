/*
 * Finds dates in plain text and turns them into entity annotations whose value is normalized to
 * yyyy-MM-dd. The four language-specific public methods hand a fixed regex and a normalization
 * code to the shared RegularExpressionMatcher. ExtractAnyDates runs its own passes: numeric dates
 * with four-digit years, then optionally numeric dates with two-digit years, then written dates
 * driven by per-language patterns and month names from the embedded DatePattern JSON. For an
 * ambiguous numeric date, the field order is inferred from other dates in the same text, falling
 * back to the order chosen in the constructor. Every candidate passes through
 * CreateEntityAnnotation, which drops unconvertible or out-of-range results, and regex timeouts
 * are logged instead of thrown.
 */
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Normalization;
using CyviRel.ExternalConnectors.Libs.StringUtilities.Extensions;
using CyviRel.SimpleLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.Date
{
    public class DateExtractor
    {
        /// <summary>
        /// Lets the caller state how ambiguous numeric dates such as 03/04/2016 are read; the
        /// constructor maps it onto the private Endianness used during conversion.
        /// </summary>
        public enum DayMonthDateOrder
        {
            /// <summary>
            /// Day/Month ordering not specified.
            /// </summary>
            Undefined,

            /// <summary>
            /// E.g. 14/12 refers to December 14th.
            /// </summary>
            DayBeforeMonth,

            /// <summary>
            /// E.g. 12/14 refers to December 14th.
            /// </summary>
            MonthBeforeDay,
        }

        /// <summary>
        /// Field order of a numeric date. DetectDateEndianness yields only the first three values
        /// or Unknown for a single date. MixedEndian comes only from ExtractDateKnowledge, when
        /// dates in one text disagree. Both MixedEndian and Unknown are replaced by a fallback
        /// before conversion.
        /// </summary>
        private enum Endianness
        {
            // Example: dd-mm-yyyy
            LittleEndian,

            // Example: mm-dd-yyyy
            MiddleEndian,

            // Example: yyyy-mm-dd
            BigEndian,

            // Example found both d-m-y and m-d-y
            MixedEndian,

            // Examples that we do not recognize
            Unknown
        }

        /// <summary>
        /// Logging callback, used here for timeout reports and also passed to the
        /// RegularExpressionMatcher.
        /// </summary>
        private readonly CyviRel.SimpleLog.AddMsgDelegate addMsg;
        /// <summary>
        /// Timeout applied to each regex match operation; the constructor turns 0 into 10 seconds.
        /// </summary>
        private readonly uint timeoutInSeconds;
        private readonly double defaultConfidence;
        private readonly string entitySourceName;
        /// <summary>
        /// Shared matcher behind the four language-specific Extract methods; ExtractAnyDates and
        /// its helpers build their own Regex objects instead.
        /// </summary>
        private readonly RegularExpressionMatcher regexExtractor;
        /// <summary>
        /// Parsed DatePattern resource, keyed by language code; each language entry is read for its
        /// pattern, months and shortMonths children.
        /// </summary>
        private readonly JObject dateFormatJObject;
        /// <summary>
        /// Inclusive year range enforced by CreateEntityAnnotation; any converted date outside it
        /// is discarded.
        /// </summary>
        private readonly int minimumValidYear = 1500;
        private readonly int maximumValidYear = 3000;
        /// <summary>
        /// When true, ExtractAnyDates also runs the two-digit-year pass between the four-digit and
        /// written-date passes.
        /// </summary>
        private readonly bool tryProcessing2DigitYears;
        /// <summary>
        /// Fallback order used when neither a date's own fields nor the other dates in the text
        /// settle it. It stays Unknown for DayMonthDateOrder.Undefined, and ambiguous numeric dates
        /// are then dropped.
        /// </summary>
        private readonly Endianness defaultEndianness;

        /// <summary>
        /// Parses the date pattern resource once per instance, so later extraction calls only query
        /// the cached JObject.
        /// </summary>
        public DateExtractor(
            CyviRel.SimpleLog.AddMsgDelegate addMsg,
            uint timeoutInSeconds,
            DayMonthDateOrder defaultDateFormat = DayMonthDateOrder.Undefined,
            bool tryProcessing2DigitYears = false,
            double defaultConfidence = 0,
            string entitySourceName = "")
        {
            this.addMsg = addMsg;
            this.timeoutInSeconds = timeoutInSeconds == 0 ? 10u : timeoutInSeconds;
            this.defaultEndianness = Endianness.Unknown;
            this.defaultConfidence = defaultConfidence;
            this.entitySourceName = entitySourceName;
            regexExtractor = new RegularExpressionMatcher(addMsg, entitySourceName)
            {
                DefaultTimeout = TimeSpan.FromSeconds(this.timeoutInSeconds),
                DefaultConfidence = defaultConfidence
            };
            dateFormatJObject = JsonConvert.DeserializeObject<JObject>(Encoding.UTF8.GetString(Properties.Resources.DatePattern));
            this.tryProcessing2DigitYears = tryProcessing2DigitYears;
            if (defaultDateFormat == DayMonthDateOrder.DayBeforeMonth)
            {
                this.defaultEndianness = Endianness.LittleEndian;
            }
            else if (defaultDateFormat == DayMonthDateOrder.MonthBeforeDay)
            {
                this.defaultEndianness = Endianness.MiddleEndian;
            }
        }

        /// <summary>
        /// Searches Finnish short dates - d.M.yyyy
        /// </summary>
        /// <param name="plainText"></param>
        /// <param name="annotationType"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public List<EntityAnnotation> ExtractFinnishDates(string plainText, string annotationType, EntityExtractionOptions options = null)
        {
            // Matches d.M.yyyy with an optional single space on either side of each dot and a year
            // from 1000 to 2999, e.g. 5.3.2015 or 5 . 3 . 2015.
            string pattern = @"\b(?<value>(\d{1,2} ?\. ?\d{1,2} ?\. ?[12]\d{3}))\b";
            // Falls back to default options when none are passed, then sets the normalization code
            // on the ShallowClone result, not on the argument.
            var regexOptions = options?.ShallowClone() ?? new EntityExtractionOptions();
            regexOptions.NormalizationCode = NormalizationCode.DateFi;
            return regexExtractor.FindMatches(pattern, plainText, annotationType, regexOptions);
        }

        /// <summary>
        /// Searches Finnish long dates
        /// </summary>
        /// <param name="plainText"></param>
        /// <param name="annotationType"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public List<EntityAnnotation> ExtractWrittenFinnishDates(string plainText, string annotationType, EntityExtractionOptions options = null)
        {
            // Case-insensitive: a day, an optional dot, a Finnish month stem followed by kuu or
            // kuuta, then a four-digit year, e.g. 14. joulukuuta 2015.
            string pattern = @"\b(?i)(?<value>(\d{1,2} ?\.? *(tammi|helmi|maalis|huhti|touko|kesä|heinä|elo|syys|loka|marras|joulu)(kuu|kuuta) *[12]\d{3}))\b";
            var regexOptions = options?.ShallowClone() ?? new EntityExtractionOptions();
            regexOptions.NormalizationCode = NormalizationCode.DateFi;
            // Only the written form gets the FinnishDatesWritten post-processing step; the numeric
            // form in ExtractFinnishDates does not.
            regexOptions.PostProcessing = EntityExtractionOptions.RegexParsePostProcessing.FinnishDatesWritten;
            return regexExtractor.FindMatches(pattern, plainText, annotationType, regexOptions);
        }

        /// <summary>
        /// Searches US numeric dates (M/d/yyyy)
        /// </summary>
        /// <param name="plainText"></param>
        /// <param name="annotationType"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public List<EntityAnnotation> ExtractLongUsDates(string plainText, string annotationType, EntityExtractionOptions options = null)
        {
            // Slashes only and no spaces, e.g. 12/14/2015; no field-order detection is done for
            // this method in this class.
            string pattern = @"\b(?<value>(\d{1,2}\/\d{1,2}\/[12]\d{3}))\b";
            var regexOptions = options?.ShallowClone() ?? new EntityExtractionOptions();
            regexOptions.NormalizationCode = NormalizationCode.DateEnUs;
            return regexExtractor.FindMatches(pattern, plainText, annotationType, regexOptions);
        }

        /// <summary>
        /// Searches loose US dates (1st November 2014, 1 November, 2014)
        /// </summary>
        /// <param name="plainText"></param>
        /// <param name="annotationType"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public List<EntityAnnotation> ExtractLooseUsDates(string plainText, string annotationType, EntityExtractionOptions options = null)
        {
            // Day with an optional ordinal suffix, one or two spaces, an English month name, an
            // optional comma, one or two spaces and the year, case-insensitive. It matches 1st
            // November 2014 and 1 November, 2014. It requires a space after the day and the day
            // first, so 31may and month-first text are not matched.
            string pattern = @"\b(?i)(?<value>(\d{1,2}(st|nd|rd|th)?  ?(january|february|march|april|may|june|july|august|september|october|november|december),?  ?[12]\d{3}))\b";
            var regexOptions = options?.ShallowClone() ?? new EntityExtractionOptions();
            regexOptions.NormalizationCode = NormalizationCode.DateEnUs;
            regexOptions.PostProcessing = EntityExtractionOptions.RegexParsePostProcessing.LooseUsDates;
            return regexExtractor.FindMatches(pattern, plainText, annotationType, regexOptions);
        }

        /// <summary>
        /// Entry point for processing any dates.
        /// </summary>
        /// <param name="plainText"></param>
        /// <param name="documentLanguage"></param>
        /// <param name="annotationType"></param>
        /// <param name="confidence"></param>
        /// <param name="matchLimit"></param>
        /// <returns></returns>
        public List<EntityAnnotation> ExtractAnyDates(string plainText, string documentLanguage, string annotationType, double confidence = 0, int? matchLimit = null)
        {
            // Separators for the numeric passes; each numeric match must use the same separator
            // twice, and the matched text is later split on this array.
            char[] dateSeparator = { '-', '/', '.' };
            var matchesList = new List<EntityAnnotation>();

            // A limit of zero or less returns an empty list without searching; null means no
            // limit.
            if (matchLimit != null && matchLimit <= 0)
            {
                return matchesList;
            }
            var maxMatches = matchLimit ?? Int32.MaxValue;

            // Extract the short dates (numbers only) and base understanding on them (if possible)
            matchesList.AddRange(ExtractAnyShortDates(plainText, annotationType, confidence, dateSeparator, maxMatches));
            if (matchesList.Count >= maxMatches)
            {
                return matchesList;
            }

            // Each later pass receives only the remaining allowance, and every pass stops once it
            // reaches its allowance, so the total never exceeds matchLimit.
            var remainingMatches = maxMatches - matchesList.Count;
            if (remainingMatches <= 0)
            {
                return matchesList;
            }

            // Attempt to identify a 2-digit years as well
            if (this.tryProcessing2DigitYears)
            {
                // Two-digit-year matches are added after all four-digit ones, so under a limit the
                // four-digit dates take priority.
                matchesList.AddRange(
                    ExtractAnyShortDates2DigitYear(plainText, annotationType, confidence, dateSeparator, remainingMatches)
                );
                if (matchesList.Count >= maxMatches)
                {
                    return matchesList;
                }

                remainingMatches = maxMatches - matchesList.Count;
                if (remainingMatches <= 0)
                {
                    return matchesList;
                }
            }

            // Extract any written date, e.g. 21st for January 2020
            matchesList.AddRange(
                ExtractAnyLongDates(plainText, annotationType, documentLanguage, confidence, remainingMatches)
            );
            return matchesList;
        }

        /// <summary>
        /// Extracts anything that matches to this:
        ///     ((january|february|march|april|may|june|july|august|september|october|november|december),?  ?[12]\d{3})
        ///         January (,) 2011
        ///         May 2011
        ///     (\d{1,2}(st|nd|rd|th)?  ?(january|february|march|april|may|june|july|august|september|october|november|december))
        ///         1st January
        ///         1  may
        ///         3 may
        ///         31may
        ///         31May
        /// Then, use those as a guideline to understand the numeric short dates
        /// </summary>
        /// <returns>The found dates.</returns>
        private List<EntityAnnotation> ExtractAnyLongDates(string plainText, string annotationType, string documentLanguage, double confidence, int matchLimit)
        {
            List<string> patterns;
            Dictionary<string, int> localizedMonths = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, int> localizedShortMonths = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            // Determine the correct countryLanguage to use
            var countryLanguage = dateFormatJObject[documentLanguage] != null ? documentLanguage : "en";

            // Languages missing from the JSON fall back to en; the string values under pattern are
            // the regexes run below, in their stored order.
            patterns = dateFormatJObject.SelectTokens($"{countryLanguage}.pattern").Children().Values<string>().ToList();

            // Month names map to their month number and are looked up case-insensitively. For
            // example, a name stored with value 3 turns a match into month 03.
            localizedMonths = dateFormatJObject.SelectTokens($"{countryLanguage}.months").Children().Cast<JProperty>().ToDictionary(x => x.Name, x => (int)x.Value, StringComparer.OrdinalIgnoreCase);
            Dictionary<string, int> localizedMonthsWithRemovedDiacritics = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            // For each name whose spelling changes when diacritics are removed, an accent-free
            // spelling is added, so text written without accents still resolves. The copies are
            // collected in a separate dictionary first because localizedMonths cannot be modified
            // while it is being enumerated.
            foreach (string key in localizedMonths.Keys)
            {
                int removedMarks = 0;
                string cleanKey = key.ReplaceDiacritics(out removedMarks);
                if (removedMarks != 0)
                {
                    localizedMonthsWithRemovedDiacritics.Add(cleanKey, localizedMonths[key]);
                }
            }
            foreach (string key in localizedMonthsWithRemovedDiacritics.Keys)
            {
                localizedMonths.Add(key, localizedMonthsWithRemovedDiacritics[key]);
            }

            // The same steps apply to abbreviated month names, which are kept separate and
            // consulted only when the full-name lookup fails.
            localizedShortMonths = dateFormatJObject.SelectTokens($"{countryLanguage}.shortMonths").Children().Cast<JProperty>().ToDictionary(x => x.Name, x => (int)x.Value, StringComparer.OrdinalIgnoreCase);
            Dictionary<string, int> localizedShortMonthsWithRemovedDiacritics = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            foreach (string key in localizedShortMonths.Keys)
            {
                int removedMarks = 0;
                string cleanKey = key.ReplaceDiacritics(out removedMarks);
                if (removedMarks != 0)
                {
                    localizedShortMonthsWithRemovedDiacritics.Add(cleanKey, localizedShortMonths[key]);
                }
            }
            foreach (string key in localizedShortMonthsWithRemovedDiacritics.Keys)
            {
                localizedShortMonths.Add(key, localizedShortMonthsWithRemovedDiacritics[key]);
            }

            var matchesList = new List<EntityAnnotation>();
            // Each pattern gets the allowance left after earlier patterns; once the limit is
            // reached, later patterns are not run.
            foreach (var pattern in patterns)
            {
                matchesList.AddRange(
                    PerformRegexAndCreateMatches(plainText, pattern, localizedMonths, localizedShortMonths, annotationType, confidence, matchLimit - matchesList.Count)
                );
                if (matchesList.Count >= matchLimit)
                {
                    break;
                }
            }
            return matchesList;
        }

        /// <summary>
        /// Runs one language pattern with named groups d, m and y and builds a yyyy-MM-dd value for
        /// each match. The month text is looked up first among full names, then among short names,
        /// and the day is zero-padded. For example, d=5, m=May and y=2014, with May mapped to 5,
        /// gives 2014-05-05. Matches whose month text is in neither dictionary are skipped. A
        /// timeout is logged, and whatever was collected before it is returned.
        /// </summary>
        private List<EntityAnnotation> PerformRegexAndCreateMatches(string plainText, string pattern, Dictionary<string, int> localizedMonths, Dictionary<string, int> localizedShortMonths, string annotationType, double confidence, int matchLimit)
        {
            var matchesList = new List<EntityAnnotation>();
            try
            {
                var regex = new Regex(pattern, RegexOptions.Singleline, TimeSpan.FromSeconds(timeoutInSeconds));
                var matches = regex.Matches(plainText);
                foreach (Match match in matches)
                {
                    // Groups.Count includes group 0, so this accepts patterns with the three named
                    // groups plus at most one extra group; matches of other shapes are ignored.
                    if (match.Groups.Count == 4 || match.Groups.Count == 5)
                    {
                        string convertedDate;
                        var day = match.Groups["d"].Value;
                        var monthText = match.Groups["m"].Value;
                        var year = match.Groups["y"].Value;

                        if (localizedMonths.ContainsKey(monthText))
                        {
                            // The year is used as matched, without padding; CreateEntityAnnotation
                            // rejects it unless it parses within 1500–3000.
                            convertedDate = year + "-" + localizedMonths[monthText].ToString("D2") + "-" + int.Parse(day).ToString("D2");
                        }
                        else if (localizedShortMonths.ContainsKey(monthText))
                        {
                            convertedDate = year + "-" + localizedShortMonths[monthText].ToString("D2") + "-" + int.Parse(day).ToString("D2");
                        }
                        else
                        {
                            continue;
                        }
                        AddToListIfNotNull(ref matchesList, CreateEntityAnnotation(convertedDate,
                            match.Value, annotationType, match.Index, match.Index + match.Length, confidence));
                        if (matchesList.Count >= matchLimit)
                        {
                            return matchesList;
                        }
                    }
                }
            }
            catch (System.Text.RegularExpressions.RegexMatchTimeoutException)
            {
                ReportTimeoutException("PerformRegexAndCreateMatches", pattern);
            }
            return matchesList;
        }

        private List<EntityAnnotation> ExtractAnyShortDates(string plainText, string annotationType, double confidence, char[] dateSeparator, int matchLimit)
        {
            var matchesList = new List<EntityAnnotation>();
            // Step I Identifying months
            // This should find following
            // 20/02/2016
            // 20.03.2016
            var dashSeparated = "(\\d{1,2}[\\" + dateSeparator[0] + "]\\d{1,2}[\\" + dateSeparator[0] + "][12]\\d{3})";
            var slashSeparated = "(\\d{1,2}[\\" + dateSeparator[1] + "]\\d{1,2}[\\" + dateSeparator[1] + "][12]\\d{3})";
            var dotSeparated = "(\\d{1,2}[\\" + dateSeparator[2] + "]\\d{1,2}[\\" + dateSeparator[2] + "][12]\\d{3})";
            // Each separator is escaped inside its own character class, and the \b anchors stop
            // matches inside longer digit runs, so 120/02/20161 yields nothing.
            var pattern = "\\b(?:" + dashSeparated + "|" + slashSeparated + "|" + dotSeparated + ")\\b";

            try
            {
                var timeSpan = TimeSpan.FromSeconds(timeoutInSeconds);
                var regex = new Regex(pattern, RegexOptions.Singleline, timeSpan);
                // The matches are enumerated twice, by ExtractDateKnowledge and then by the loop.
                // Both enumerations sit inside the try, so a timeout raised during lazy matching
                // is caught.
                var matches = regex.Matches(plainText);

                // Try to figure out document format
                var endianness = ExtractDateKnowledge(matches, dateSeparator);
                // For example, 25/12/2016 alone makes the text LittleEndian, so a later 03/04/2016
                // becomes 2016-04-03. If 12/25/2016 also appears, the estimate is MixedEndian and
                // the constructor default decides.
                if (endianness == Endianness.MixedEndian || endianness == Endianness.Unknown)
                {
                    endianness = this.defaultEndianness;
                }

                // Iterate structures with 4-digit years/short months
                foreach (Match match in matches)
                {
                    // A date whose own fields are unambiguous keeps its own order, even when the
                    // text-wide estimate differs.
                    var entityEndianness = DetectDateEndianness(match.Value, dateSeparator);
                    if (entityEndianness == Endianness.MixedEndian || entityEndianness == Endianness.Unknown)
                    {
                        entityEndianness = endianness;
                    }
                    // If the order is unknown, the conversion returns null; if the range check
                    // fails, CreateEntityAnnotation returns null. In both cases the date is
                    // skipped and does not count toward the limit.
                    AddToListIfNotNull(ref matchesList, CreateEntityAnnotation(ConvertDateAccordingToEndianness(
                        entityEndianness, match.Value, dateSeparator), match.Value, annotationType, match.Index, match.Index + match.Length, confidence));
                    if (matchesList.Count >= matchLimit)
                    {
                        return matchesList;
                    }
                }

                // Step II Identifying years. May be in the beginning, too for example
                // ISO8601: YYYYMMDD (and YYYY-MM-DD and YYYY/MM/DD...)
                pattern = "\\b(?:" + "([12]\\d{3}[\\" + dateSeparator[0] + "]\\d{1,2}[\\" + dateSeparator[0] + "]\\d{1,2})" + "|"
                             + "([12]\\d{3}[\\" + dateSeparator[1] + "]\\d{1,2}[\\" + dateSeparator[1] + "]\\d{1,2})" + "|"
                             + "([12]\\d{3}[\\" + dateSeparator[2] + "]\\d{1,2}[\\" + dateSeparator[2] + "]\\d{1,2})" + ")\\b";
                var regexYearBeforeMonth = new Regex(pattern, RegexOptions.Singleline, timeSpan);
                matches = regexYearBeforeMonth.Matches(plainText);
                foreach (Match match in matches)
                {
                    AddToListIfNotNull(ref matchesList, CreateEntityAnnotation(ConvertDateAccordingToEndianness(
                        Endianness.BigEndian, match.Value, dateSeparator), match.Value, annotationType, match.Index, match.Index + match.Length, confidence));
                    if (matchesList.Count >= matchLimit)
                    {
                        return matchesList;
                    }
                }
            }
            catch (System.Text.RegularExpressions.RegexMatchTimeoutException)
            {
                // Reports the pattern of whichever step timed out; dates already collected before
                // the timeout are still returned.
                ReportTimeoutException("ExtractAnyShortDates", pattern);
            }
            return matchesList;
        }

        private List<EntityAnnotation> ExtractAnyShortDates2DigitYear(string plainText, string annotationType, double confidence, char[] dateSeparator, int matchLimit)
        {
            var matchesList = new List<EntityAnnotation>();
            var dashSeparated = "(\\d{1,2}[\\" + dateSeparator[0] + "]\\d{1,2}[\\" + dateSeparator[0] + "]\\d{1,2})";
            var slashSeparated = "(\\d{1,2}[\\" + dateSeparator[1] + "]\\d{1,2}[\\" + dateSeparator[1] + "]\\d{1,2})";
            var dotSeparated = "(\\d{1,2}[\\" + dateSeparator[2] + "]\\d{1,2}[\\" + dateSeparator[2] + "]\\d{1,2})";
            var pattern = "\\b(?:" + dashSeparated + "|" + slashSeparated + "|" + dotSeparated + ")\\b";
            var timeSpan = TimeSpan.FromSeconds(timeoutInSeconds);
            var regex = new Regex(pattern, RegexOptions.Singleline, timeSpan);

            try
            {
                var matches = regex.Matches(plainText);

                // Try to figure out document format
                var endianness = ExtractDateKnowledge(matches, dateSeparator);
                if (endianness == Endianness.MixedEndian || endianness == Endianness.Unknown)
                {
                    endianness = this.defaultEndianness;
                }

                // Iterate structures with 2-digit years/short months
                foreach (Match match in matches)
                {
                    var entityEndianness = DetectDateEndianness(match.Value, dateSeparator);
                    if (entityEndianness == Endianness.MixedEndian || entityEndianness == Endianness.Unknown)
                    {
                        entityEndianness = endianness;
                    }
                    AddToListIfNotNull(ref matchesList, CreateEntityAnnotation(ConvertDateAccordingToEndianness(
                        entityEndianness, match.Value, dateSeparator), match.Value, annotationType, match.Index, match.Index + match.Length, confidence));
                    if (matchesList.Count >= matchLimit)
                    {
                        return matchesList;
                    }
                }
            }
            catch (System.Text.RegularExpressions.RegexMatchTimeoutException)
            {
                ReportTimeoutException("ExtractAnyShortDates2DigitYear", pattern);
            }
            return matchesList;
        }

        /// <summary>
        /// Entries that are null mark rejected candidates and are not added.
        /// </summary>
        private void AddToListIfNotNull(ref List<EntityAnnotation> matchesList, EntityAnnotation entry)
        {
            if (entry != null)
            {
                matchesList.Add(entry);
            }
        }

        /// <summary>
        /// Final check on every ExtractAnyDates path. It expects a dash-separated year-month-day
        /// string, parses the three numbers and returns null unless the year is 1500–3000, the
        /// month 1–12 and the day 1–31. The catch also turns unparseable or too-short input into
        /// null. The annotation's value is the normalized date, while its first occurrence's text
        /// is set to the original match, e.g. value 2016-02-20 with text 20.02.2016.
        /// </summary>
        private EntityAnnotation CreateEntityAnnotation(string convertedDate, string matchedDate, string annotationType, int startIndex, int endIndex, double confidence)
        {
            if (convertedDate == null)
            {
                return null;
            }
            // check validness
            try
            {
                var dateNumbers = convertedDate.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                var year = int.Parse(dateNumbers[0]);
                var month = int.Parse(dateNumbers[1]);
                var day = int.Parse(dateNumbers[2]);
                // Sanity-check
                if (year < minimumValidYear || year > maximumValidYear || month < 1 || month > 12 || day < 1 || day > 31)
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
            var annotation = new EntityAnnotation(convertedDate, annotationType, this.entitySourceName, startIndex, endIndex, confidence);
            annotation.Occurrences[0].Text = matchedDate;
            return annotation;
        }

        /// <summary>
        /// Reorders three separator-split fields into yyyy-MM-dd. LittleEndian reads the fields as
        /// day, month, year; MiddleEndian as month, day, year; any other known order as year,
        /// month, day. The year field goes through Convert2DigitYearTo4DigitYear, and a result of 0
        /// gives null. For example, LittleEndian with 5/3/2015 yields 2015-03-05.
        /// </summary>
        private string ConvertDateAccordingToEndianness(Endianness endianness, string dateString, char[] dateSeparator)
        {
            if (endianness == Endianness.Unknown)
            {
                return null;
            }
            else
            {
                var dateFields = dateString.Split(dateSeparator, StringSplitOptions.RemoveEmptyEntries);
                int date1 = int.Parse(dateFields[0]);
                int date2 = int.Parse(dateFields[1]);
                int date3 = int.Parse(dateFields[2]);
                if (endianness == Endianness.LittleEndian)
                {
                    date3 = Convert2DigitYearTo4DigitYear(date3);
                    if (date3 > 0)
                    {
                        return date3.ToString("D4") + "-" + date2.ToString("D2") + "-" + date1.ToString("D2");
                    }
                }
                else if (endianness == Endianness.MiddleEndian)
                {
                    date3 = Convert2DigitYearTo4DigitYear(date3);
                    if (date3 > 0)
                    {
                        return date3.ToString("D4") + "-" + date1.ToString("D2") + "-" + date2.ToString("D2");
                    }
                }
                else
                {
                    date1 = Convert2DigitYearTo4DigitYear(date1);
                    if (date1 > 0)
                    {
                        return date1.ToString("D4") + "-" + date2.ToString("D2") + "-" + date3.ToString("D2");
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Values of 100 and above pass through unchanged. A smaller value is expanded only if
        /// MustBeYear accepts it, meaning 0 or 32–99; values 1–31 might be a day or month and yield
        /// 0. The previous century is used when that year is at most 50 years before the current
        /// year, otherwise the current century. In the 2000s, 98 becomes 1998 through 2048 and 2098
        /// afterwards, and 00 becomes 2000 because 1900 is too far back.
        /// </summary>
        private int Convert2DigitYearTo4DigitYear(int twoDigitYear)
        {
            if (twoDigitYear >= 100)
            {
                return twoDigitYear;
            }
            if (this.MustBeYear(twoDigitYear))
            {
                var centuryBase = (int)Math.Floor(System.DateTime.Now.Year / 100.0) * 100;
                if (System.DateTime.Now.Year - (centuryBase - 100 + twoDigitYear) <= 50)
                {
                    // 19/20XX
                    return centuryBase - 100 + twoDigitYear;
                }
                else
                {
                    // 20/21XX
                    return centuryBase + twoDigitYear;
                }
            }
            return 0;
        }

        /// <summary>
        /// Combines per-date orders into one estimate for the text. Unknown dates are ignored, the
        /// first known order becomes the estimate, and the first disagreeing date ends the scan
        /// with MixedEndian. The result is Unknown when no date is unambiguous, including for an
        /// empty collection.
        /// </summary>
        private Endianness ExtractDateKnowledge(MatchCollection matchesList, char[] dateSeparator)
        {
            Endianness estimatedEndianness = Endianness.Unknown;
            foreach (Match match in matchesList)
            {
                var detectedEndianness = DetectDateEndianness(match.Value, dateSeparator);
                switch (detectedEndianness)
                {
                    case Endianness.BigEndian:
                        if (estimatedEndianness == Endianness.Unknown)
                        {
                            estimatedEndianness = Endianness.BigEndian;
                        }
                        else if (estimatedEndianness != Endianness.BigEndian)
                        {
                            return Endianness.MixedEndian;
                        }
                        break;
                    case Endianness.MiddleEndian:
                        if (estimatedEndianness == Endianness.Unknown)
                        {
                            estimatedEndianness = Endianness.MiddleEndian;
                        }
                        else if (estimatedEndianness != Endianness.MiddleEndian)
                        {
                            return Endianness.MixedEndian;
                        }
                        break;
                    case Endianness.LittleEndian:
                        if (estimatedEndianness == Endianness.Unknown)
                        {
                            estimatedEndianness = Endianness.LittleEndian;
                        }
                        else if (estimatedEndianness != Endianness.LittleEndian)
                        {
                            return Endianness.MixedEndian;
                        }
                        break;
                }
            }
            return estimatedEndianness;
        }

        /// <summary>
        /// Decides one date's order from its values alone. If the first field must be a year, the
        /// result is BigEndian when the next two fields fit as month and day. Otherwise, if the
        /// last field must be a year, a first field of 13–31 with a month second gives
        /// LittleEndian, and a second field of 13–31 with a month first gives MiddleEndian. So
        /// 20/02/2016 is LittleEndian, 02/20/2016 MiddleEndian and 02/03/2016 Unknown.
        /// </summary>
        private Endianness DetectDateEndianness(string match, char[] dateSeparator)
        {
            Endianness endianness = Endianness.Unknown;

            var dateFields = match.Split(dateSeparator, StringSplitOptions.RemoveEmptyEntries);
            int[] dateNumbersParsed = { int.Parse(dateFields[0]), int.Parse(dateFields[1]), int.Parse(dateFields[2]) };

            if (this.MustBeYear(dateNumbersParsed[0]))
            {
                if (this.CouldBeMonth(dateNumbersParsed[1]) && this.CouldBeDayOrMonth(dateNumbersParsed[2]))
                {
                    endianness = Endianness.BigEndian;
                }
            }
            else if (this.MustBeYear(dateNumbersParsed[2]))
            {
                if (this.CouldBeDayButNotMonth(dateNumbersParsed[0]) && this.CouldBeMonth(dateNumbersParsed[1]))
                {
                    endianness = Endianness.LittleEndian;
                }
                else if (this.CouldBeDayButNotMonth(dateNumbersParsed[1]) && this.CouldBeMonth(dateNumbersParsed[0]))
                {
                    endianness = Endianness.MiddleEndian;
                }
            }
            return endianness;
        }

        private bool MustBeYear(int i)
        {
            // No day or month is 0 and no day exceeds 31, so either case can only be a year; 2016
            // qualifies, as do two-digit values from 32 up.
            return i > 31 || i == 0;
        }

        private bool CouldBeMonth(int i)
        {
            return i >= 1 && i <= 12;
        }

        private bool CouldBeDayButNotMonth(int i)
        {
            // These are the only values that rule out a month while still being a valid day, which
            // is what makes a day/month order unambiguous.
            return i > 12 && i <= 31;
        }

        private bool CouldBeDayOrMonth(int i)
        {
            return i >= 1 && i <= 31;
        }

        private void ReportTimeoutException(string source, string pattern)
        {
            // Logs at Debug level with the pattern cut to its first 50 characters; the exception
            // is not rethrown, so callers just get fewer results.
            this.addMsg(source + " did not finish in time; cancelled it. (Pattern: " + pattern.Substring(0, Math.Min(50, pattern.Length)) + "...)", VerbosityOptions.Debug);
        }
    }
}
