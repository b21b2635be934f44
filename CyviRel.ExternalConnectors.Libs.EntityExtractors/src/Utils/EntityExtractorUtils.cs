namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.Utils {

    using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;
    using CyviRel.ExternalConnectors.Libs.StringUtilities.Extensions;
    using System;
    using System.Text.RegularExpressions;

    public static class EntityExtractorUtils {
        private static TimeSpan DefaultRegexTimeout { get; } = TimeSpan.FromSeconds(2);

        public static Func<string, string> GetStringNormalizer() {
            return (t) => {
                // Lowercases, flattens line breaks, trims and strips diacritics, then drops one
                // leading English article.
                string orig = t.ToLowerInvariant().ReplaceProblemCharactersWithSpaces().NormalizeLineSeparators(" ").Trim();
                orig = orig.RemoveDiacritics();

                if (orig.StartsWith("the "))
                    orig = orig.Substring("the ".Length);
                else if (orig.StartsWith("an "))
                    orig = orig.Substring("an ".Length);
                else if (orig.StartsWith("a "))
                    orig = orig.Substring("a ".Length);

                // Removes all punctuation, whitespace and '|', so "The Acme, Inc." becomes
                // "acmeinc".
                return new Regex(@"[\p{P}|\s]+", RegexOptions.None, DefaultRegexTimeout).Replace(orig, "");
            };
        }

        /// <summary>
        /// Utility function to break a string into words consisting of multiple characters using
        /// multiple string delimiters as breaks
        /// </summary>
        /// <param name="str">String to be broken</param>
        /// <returns>Array of words found in the string</returns>
        public static string[] Tokenize(string str) {
            if (string.IsNullOrWhiteSpace(str))
                return new string[0];
            string trimmed = str.Trim();
            // Splits on commas, '|' and whitespace runs; trimming first avoids an empty first or
            // last token.
            return new Regex(@"[,|\s]+", RegexOptions.None, DefaultRegexTimeout).Split(trimmed);
        }

        /// <summary>
        /// Pre-processes a given plain text string by normalizing 
        /// to the \n line separators
        /// and replacing problematic characters for eduction
        /// </summary>
        /// <param name="plainText">string to be transformed</param>
        /// <returns>normalized string</returns>
        public static String PreProcessText(string plainText) {
            // Null and empty input both give an empty string.
            if (string.IsNullOrEmpty(plainText)) {
                return "";
            }

            // normalize to UNIX line separators
            String retval = plainText.NormalizeLineSeparators("\n");

            // normalize other weird line feeds to properly break
            // the line within eduction
            retval = // Replace unicode paragraph separator and
                     // unicode line separator with \n
                     new Regex(@"[\p{Zl}\p{Zp}]", RegexOptions.None, DefaultRegexTimeout).Replace(retval, "\n");

            // normalize weird spaces that are not simple spaces
            retval = // replace anything that looks like a space with a simple space
                     // except purposefully don't touch the line feed
                     new Regex(@"[\p{Zs}\p{C}-[\n]]", RegexOptions.None, DefaultRegexTimeout).Replace(retval, " ");

            // combine multiple white spaces into one
            retval = new Regex(@"[ \t\v]+", RegexOptions.None, DefaultRegexTimeout).Replace(retval, " ");

            // normalize unicode quotes and unicode dashes
            // which break up EduCTXT extraction, because if
            // they are found in the .lan file it causes a
            // parsing error
            retval = // transform unicode quotations to regular single quotation
                     new Regex(@"[\u2018\u2019\u201B\u2032\u2039\u203A\uFF07]", RegexOptions.None, DefaultRegexTimeout).Replace(retval, "'");
            retval = // transform unicode quotations to regular double quotation
                     new Regex(@"[\u00AB\u00BB\u201C\u201D\u2033\u210F\u301D\u301E\uFF02]", RegexOptions.None, DefaultRegexTimeout).Replace(retval, "\"");
            retval = // transform unicode dashes to simple dash
                     new Regex(@"[\u002D\u00AD\u2010\u2011\u2212\u2796\uFE63\uFF0D]", RegexOptions.None, DefaultRegexTimeout).Replace(retval, "-");
            retval = // transform unicode colons to simple colon
                     new Regex(@"[\u2236\uFF1A]", RegexOptions.None, DefaultRegexTimeout).Replace(retval, ":");
            retval = // transform unicode ellipses to simple three dots
                     new Regex(@"[\u2026]", RegexOptions.None, DefaultRegexTimeout).Replace(retval, "...");

            return retval;
        }

        /// <summary>
        /// returns tokens at the given location
        /// </summary>
        /// <param name="docFullText">document full text to take the tokens from</param>
        /// <param name="occurrence">location of tokens occurrence in the document full text</param>
        /// <param name="tokenCount">number of the tokens to return before occurrence start</param>
        /// <returns></returns>
        public static string[] GetPreviousNTokens(string docFullText, EntityAnnotationOccurrence occurrence, int tokenCount) {
            // Returns null when the occurrence starts at 0 or no tokens precede it; callers must
            // check for null.
            string[] tokens = null;
            if (occurrence.Begin > 0) {
                //* get tokens from doc full text before exp value begin offset
                var fullTextTokens = Tokenize(docFullText.Substring(0, occurrence.Begin));

                if (fullTextTokens.Length != 0) {
                    // if fewer tokens are found than requested, return all of them
                    if (fullTextTokens.Length < tokenCount) {
                        tokenCount = fullTextTokens.Length;
                    }

                    tokens = new string[tokenCount];
                    Array.Copy(fullTextTokens, fullTextTokens.Length - tokenCount, tokens, 0, tokenCount);
                }
            }

            return tokens;
        }
    }
}
