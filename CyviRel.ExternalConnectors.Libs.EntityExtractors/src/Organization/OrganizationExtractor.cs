using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Utils;
using Newtonsoft.Json;

namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.Organization
{
    /// <summary>
    /// Finds organization names: a run of capitalised words that ends in a legal-form suffix listed
    /// in the org_resources resource, e.g. "Acme Oy".
    /// </summary>
    public class OrganizationExtractor
    {
        public const string AnnotationType = "Organization";

        private readonly string sourceName;
        private readonly uint timeoutInSeconds;

        public OrganizationExtractor(string sourceName, uint timeoutInSeconds)
        {
            this.sourceName = sourceName;
            this.timeoutInSeconds = timeoutInSeconds;
        }

        /// <summary>
        /// Returns the organizations in the text, repeats merged into one annotation each, with
        /// the suffix's confidence and a relevance by position.
        /// </summary>
        public List<EntityAnnotation> ExtractEntities(string plainText, string filePath, CultureInfo cultureInfo)
        {
            // key: legal-form suffix, value: confidence
            var confidenceBySuffix = JsonConvert.DeserializeObject<Dictionary<string, double>>(
                    Encoding.UTF8.GetString(Properties.Resources.org_resources));
            var matcher = new RegularExpressionMatcher((message, verbosity) => { }, sourceName);
            var found = new List<EntityAnnotation>();
            foreach (var suffix in confidenceBySuffix)
            {
                found.AddRange(matcher.FindMatches(
                        @"\b(?<value>(?:\p{Lu}[\p{L}\p{N}&'-]*[ \t]+)+" + Regex.Escape(suffix.Key) + @")(?![\p{L}\p{N}])",
                        plainText ?? "",
                        AnnotationType,
                        new EntityExtractionOptions
                        {
                            Confidence = suffix.Value,
                            CultureInfo = cultureInfo ?? CultureInfo.InvariantCulture,
                            Timeout = TimeSpan.FromSeconds(timeoutInSeconds),
                        }));
            }

            var normalizer = EntityExtractorUtils.GetStringNormalizer();
            var merged = new DefaultMerger<EntityAnnotation>(o => normalizer(o.Text)).Merge(found);
            new RelevanceCalculator<EntityAnnotation>().CalculateRelevance(plainText, merged);
            return merged;
        }
    }
}
