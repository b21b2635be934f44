namespace CyviRel.ExternalConnectors.Libs.StringUtilities.Extensions
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// String helpers for cleaning text before it is matched.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Replaces control and format characters other than line breaks, and every space
        /// character other than the plain space, with a plain space.
        /// </summary>
        public static string ReplaceProblemCharactersWithSpaces(this string text)
        {
            return new string(text.Select(c =>
                (c != '\r' && c != '\n' && (char.IsControl(c) || char.GetUnicodeCategory(c) == UnicodeCategory.Format))
                || char.GetUnicodeCategory(c) == UnicodeCategory.SpaceSeparator ? ' ' : c).ToArray());
        }

        /// <summary>
        /// Replaces each line break ("\r\n", "\r" or "\n") with the given separator.
        /// </summary>
        public static string NormalizeLineSeparators(this string text, string separator)
        {
            return text.Replace("\r\n", "\n").Replace('\r', '\n').Replace("\n", separator);
        }

        /// <summary>
        /// Removes the diacritical marks, e.g. "Hyvä Åke" becomes "Hyva Ake".
        /// </summary>
        public static string RemoveDiacritics(this string text)
        {
            return text.ReplaceDiacritics(out _);
        }

        /// <summary>
        /// Removes the diacritical marks and tells how many were removed.
        /// </summary>
        public static string ReplaceDiacritics(this string text, out int replaced)
        {
            var result = new StringBuilder(text.Length);
            replaced = 0;
            foreach (var element in text.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(element) == UnicodeCategory.NonSpacingMark)
                {
                    replaced++;
                }
                else
                {
                    result.Append(element);
                }
            }
            return result.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// Splits on runs of white space, leaving out empty entries.
        /// </summary>
        public static string[] SplitByWhitespace(this string text)
        {
            return text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
