/*
 * Holds the settings for one extraction call. RegularExpressionMatcher treats a null RegexOptions,
 * a null Timeout or a non-positive Confidence as a signal to use its own defaults. ShallowClone
 * lets a caller change one setting on a copy without altering the original.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;

namespace CyviRel.ExternalConnectors.Libs.EntityExtractors
{
    public class EntityExtractionOptions
    {
        public enum RegexParsePostProcessing
        {
            None,
            FinnishDatesWritten,
            LooseUsDates
        }

        /// <summary>
        /// RegularExpressionMatcher compares whole values against this list, and a null list blocks
        /// nothing.
        /// </summary>
        public IEnumerable<string> Blacklist { get; set; }

        public CultureInfo CultureInfo { get; set; } = CultureInfo.InvariantCulture;

        public double Confidence { get; set; }

        /// <summary>
        /// The default of int.MaxValue means there is in practice no limit, and a value of 0 makes
        /// FindMatches return no annotations.
        /// </summary>
        public int MatchLimit { get; set; } = int.MaxValue;

        public string NormalizationCode { get; set; }

        public RegexParsePostProcessing PostProcessing { get; set; }

        /// <summary>
        /// When this is false, annotations get -1 as their begin and end positions instead of the
        /// match position.
        /// </summary>
        public bool AssignIndices { get; set; } = true;

        public RegexOptions? RegexOptions { get; set; }

        public System.TimeSpan? Timeout { get; set; }

        public CancellationToken? CancellationToken { get; set; }

        public EntityExtractionOptions()
        {

        }

        /// <summary>
        /// Copies each of the ten properties. A property added to the class must also be copied
        /// here, or clones will silently get its default value.
        /// </summary>
        private EntityExtractionOptions(EntityExtractionOptions source)
        {
            CultureInfo = source.CultureInfo;
            Blacklist = source.Blacklist;
            Confidence = source.Confidence;
            MatchLimit = source.MatchLimit;
            NormalizationCode = source.NormalizationCode;
            PostProcessing = source.PostProcessing;
            AssignIndices = source.AssignIndices;
            RegexOptions = source.RegexOptions;
            Timeout = source.Timeout;
            CancellationToken = source.CancellationToken;
        }

        /// <summary>
        /// <para>Makes an efficient but shallow clone, so that reference parameters are not cloned.</para>
        /// </summary>
        public EntityExtractionOptions ShallowClone()
        {
            // The copy shares the same Blacklist and CultureInfo objects, so changing the
            // blacklist collection in place affects both instances.
            return new EntityExtractionOptions(this);
        }
    }
}
