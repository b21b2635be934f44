namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.Normalization {
    using CyviRel.SimpleLog;
    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Normalization codes used to connect normalization algorithms to concepts during loading
    /// </summary>
    public static class NormalizationCode {

        /// <summary>
        /// Normalization code for normalizing dates for sorting
        /// </summary>
        public static readonly string Date = "Date";

        /// <summary>
        /// Normalization code for normalizing dates specifically coming in US format
        /// </summary>
        public static readonly string DateEnUs = Date + "(en-US)";

        /// <summary>
        /// Normalization code for normalizing dates specifically coming in Finnish format
        /// </summary>
        public static readonly string DateFi = Date + "(fi)";

        /// <summary>
        /// Normalization code for normalizing boolean concepts as true if they have any content
        /// </summary>
        public static readonly string BooleanAsTrueIfNotEmpty = "BooleanAsTrueIfNotEmpty";

        /// <summary>
        /// Normalization code for Integers (trimming whitespace only). This can be useful to avoid normalization of Integers even when normalizing strings.
        /// </summary>
        public static readonly string Integer = "Integer";

        /// <summary>
        /// Normalization code for Reals (trimming whitespace only). This can be useful to avoid normalization of Reals even when normalizing strings.
        /// </summary>
        public static readonly string Real = "Real";
    }

    /// <summary>
    /// Normalizes found data content
    /// </summary>
    public class Normalizer {
        /// <summary>
        /// Should sensitive values obtained from connected systems be logged in verbose mode
        /// for additional information on connection building errors. This action takes place during building
        /// of the connection, but before committing the connection to use.
        /// </summary>
        bool LogSensitiveInformation { get; }

        readonly AddMsgDelegate addMsg;

        /// <summary>
        /// addMsg may be null; every call to it uses the null-conditional form.
        /// </summary>
        public Normalizer(AddMsgDelegate addMsg) {
            this.addMsg = addMsg;
        }

        /// <summary>
        /// Normalizes value content using given normalization code and returns the found value
        /// </summary>
        /// <param name="source"></param>
        /// <param name="normalizationCode"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public string NormalizeValue(string source, string normalizationCode, CultureInfo cultureInfo) {
            // Codes starting with "Date" include "Date(en-US)" and "Date(fi)", which pass their
            // culture in the parentheses.
            string retval = "";
            try {
                if (normalizationCode.StartsWith(NormalizationCode.Date)) {
                    retval = NormalizeAsDate(source, normalizationCode, cultureInfo, @"Date\((?<value>[^)]*)\)");
                } else if (normalizationCode.StartsWith(NormalizationCode.BooleanAsTrueIfNotEmpty)) {
                    retval = "";
                    if (!string.IsNullOrEmpty(source))
                        retval = "Yes";
                    return retval;
                } else if (normalizationCode.StartsWith(NormalizationCode.Integer) || normalizationCode.StartsWith(NormalizationCode.Real)) {
                    // No normalization
                    return source;
                } else if (LogSensitiveInformation) {
                    addMsg?.Invoke($"Warning: Unknown normalization method ({normalizationCode}) called to normalize {source}.", VerbosityOptions.Warning);
                } else {
                    addMsg?.Invoke($"Warning: Unknown normalization method ({normalizationCode}) called.", VerbosityOptions.Warning);
                }
            }
            catch (Exception e) {
                const VerbosityOptions verbosityOption = VerbosityOptions.Error;
                if (LogSensitiveInformation) {
                    addMsg?.Invoke($"Error: When using normalization method( {normalizationCode} ) called to normalize {source}. {normalizationCode} normalization method. Exception:{e}", verbosityOption);
                } else {
                    addMsg?.Invoke($"Error: When using normalization method( {normalizationCode} ). {normalizationCode} normalization method. Exception:{e}", verbosityOption);
                }

                // Any exception, including a failed date parse or an unknown culture name, yields
                // null rather than the source.
                return null;
            }
            // An empty result, e.g. an empty source for BooleanAsTrueIfNotEmpty or a date code
            // without parentheses, returns the source unchanged.
            if (!string.IsNullOrEmpty(retval))
                return retval;
            return source;
        }

        private string NormalizeAsDate(string source, string normalizationCode, CultureInfo cultureInfo, string matchPattern) {
            string retval = "";

            string valueKey = null;
            const string defaultKey = "value";
            try {
                Regex reg = new Regex(matchPattern, RegexOptions.Singleline, System.TimeSpan.FromSeconds(2));

#pragma warning disable RCS1077
                // The culture and pattern come from the normalization code, not from the source;
                // e.g. "Date(fi;d.M.yyyy)" gives "fi;d.M.yyyy".
                var matches = reg.Matches(normalizationCode);
                if (matches.Count != 0)
                    valueKey = matches[0].Groups[defaultKey].Value;
#pragma warning restore RCS1077
            }
            catch (RegexMatchTimeoutException) {
            }
            // A plain "Date" code has no parenthesised part, so no date normalization happens.
            if (string.IsNullOrEmpty(valueKey))
                return "";

            string cultureInformation = "";
            string parsePattern = "";
            // Text before ';' is the culture name and text after it is an exact parse pattern; a
            // leading ';' means pattern only, with the caller's culture.
            int semiColonIndex = valueKey.IndexOf(';');
            if (semiColonIndex > 0) {
                cultureInformation = valueKey.Substring(0, semiColonIndex);
                parsePattern = valueKey.Substring(semiColonIndex + 1, valueKey.Length - semiColonIndex - 1);
            } else if (semiColonIndex == 0) {
                parsePattern = valueKey.Substring(1, valueKey.Length - 1);
            } else if (semiColonIndex == -1 && valueKey.Length > 0) {
                cultureInformation = valueKey;
            }

            CultureInfo cultureInfoToUse;
            // "ISODate" is not a culture name, so it must not reach the CultureInfo constructor.
            if (!string.IsNullOrEmpty(cultureInformation) && !cultureInformation.Equals("ISODate")) {
                cultureInfoToUse = new CultureInfo(cultureInformation);
            } else {
                cultureInfoToUse = cultureInfo;
            }
            if (cultureInformation.Equals("ISODate")) {
                // Takes the first 10 characters and turns '.' and '/' into '-', e.g.
                // "2020/01/05T10:00" gives "2020-01-05"; no parse is done.
                retval = source.Substring(0, Math.Min(source.Length, 10));
                retval = Regex.Replace(retval, @"[\./]", "-", RegexOptions.None, System.TimeSpan.FromSeconds(2));
            } else if (string.IsNullOrEmpty(parsePattern)) {
                if (cultureInformation.Equals("en-US")) {
                    // An en-US value containing '.' is rejected with an empty result, so the
                    // caller returns the source unchanged.
                    if (source.IndexOf(".") >= 0)
                        return "";
                    string ordinalSuffixLetters = "stndrdth";
                    bool digitSeen = false;
                    foreach (char c in source) {
                        if (char.IsDigit(c))
                            digitSeen = true;
                        // Letters of ordinal suffixes are dropped only after the first digit, so
                        // "March 3rd" becomes "March 3 " while the month name keeps its letters.
                        if (!digitSeen || ordinalSuffixLetters.IndexOf(char.ToLower(c)) < 0)
                            retval += c;
                    }
                } else {
                    retval = source;
                }
                retval = DateTime.Parse(retval, cultureInfoToUse).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            } else {
                retval = DateTime.ParseExact(source, parsePattern, cultureInfoToUse).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            return retval;
        }
    }
}
