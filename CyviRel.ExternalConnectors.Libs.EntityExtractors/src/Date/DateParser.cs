/*
 * Rearranges matched date text into a fixed layout by string handling alone, with no calendar
 * validation. ParseLooseUsDate moves the first word after the second, and ParseWrittenFinnishDate
 * maps a Finnish month stem to its number to build d.M.yyyy.
 */
namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.Date
{
    public static class DateParser
    {
        /// <summary>
        ///  Reorders the parts of a loose US date.
        /// </summary>
        /// <param name="source">The date to parse.</param>
        /// <returns>The reordered date.</returns>
        public static string ParseLooseUsDate(string source)
        {
            string month = "";
            string day = "";
            string year = "";

            source = source.Trim();
            // Doubled spaces leave empty tokens, which are skipped, so the first three non-empty
            // tokens become month, day and year and any further ones are ignored; November 1, 2014
            // becomes 1 November 2014.
            string[] toParse = source.Split(' ');

            foreach (string parsed in toParse)
            {
                if (string.IsNullOrWhiteSpace(parsed))
                {
                    continue;
                }
                if (string.IsNullOrEmpty(month))
                {
                    month = parsed;
                }
                else if (string.IsNullOrEmpty(day))
                {
                    day = parsed;
                    // Only a trailing comma on the day token is removed.
                    if (day.EndsWith(","))
                    {
                        day = day.Substring(0, day.Length - 1);
                    }
                }
                else if (string.IsNullOrEmpty(year))
                {
                    year = parsed;
                }
            }
            return day + " " + month + " " + year;
        }

        /// <summary>
        /// Parses written forms of Finnish dates to numeric dates.
        /// </summary>
        /// <param name="source">The date to parse.</param>
        /// <returns>The date in d.M.yyyy form.</returns>
        public static string ParseWrittenFinnishDate(string source)
        {
            source = source.ToLower();
            int length = source.Length;
            string day = "";

            // Only the first three characters are scanned for a space or dot ending the day, so
            // 14. joulukuuta 2015 gives 14; if neither appears there, day stays empty.
            for (int i = 0; i < 3; i++)
            {
                if (!source[i].Equals(' '))
                {
                    if (!source[i].Equals('.'))
                    {
                        continue;
                    }
                }

                day = source.Substring(0, i);
                break;
            }

            // Defaults to 1 so tammikuu needs no check; stems are tested in order, and the first
            // one found anywhere in the text wins.
            string month = "1";
            if (source.Contains("helmi"))
            {
                month = "2";
            } 
            else if (source.Contains("maalis"))
            {
                month = "3";
            } 
            else if (source.Contains("huhti"))
            {
                month = "4";
            } 
            else if (source.Contains("touko"))
            {
                month = "5";
            } 
            else if (source.Contains("kesä"))
            {
                month = "6";
            } 
            else if (source.Contains("heinä"))
            {
                month = "7";
            } 
            else if (source.Contains("elo"))
            {
                month = "8";
            } 
            else if (source.Contains("syys"))
            {
                month = "9";
            } 
            else if (source.Contains("loka"))
            {
                month = "10";
            } 
            else if (source.Contains("marras"))
            {
                month = "11";
            } 
            else if (source.Contains("joulu"))
            {
                month = "12";
            }

            // The last four characters are taken as the year; day and month stay unpadded, giving
            // e.g. 5.3.2015.
            string year = source.Substring(length - 4, 4);
            return day + "." + month + "." + year;
        }
    }
}
