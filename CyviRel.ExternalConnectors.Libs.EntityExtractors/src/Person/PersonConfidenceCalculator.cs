namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.Person {

    using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;
    using CyviRel.ExternalConnectors.Libs.EntityExtractors.Utils;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Calculates an approximative confidence value to contact people given their recognized name.
    /// Results are better if at least full name are given (first name-middle name-sur name).
    /// </summary>
    public class PersonConfidenceCalculator<T> : IConfidenceCalculator<T> where T : EntityAnnotation {
        /// <summary>
        /// Keys are matched case-sensitively; first names are lowercased before lookup, so graylist
        /// names must be stored lowercase.
        /// </summary>
        readonly Dictionary<string, double> confidenceByFirstName;
        readonly Dictionary<string, double> confidenceByPersonPrefix;

        public PersonConfidenceCalculator() {
            var deserialized = JsonConvert.DeserializeObject<PersonConfiguration>(Encoding.UTF8.GetString(Properties.Resources.person_resources));

            // load person prefix confidence 
            confidenceByPersonPrefix = new Dictionary<string, double>();
            foreach (var person in deserialized.Prefixes)
                confidenceByPersonPrefix.Add(person.Prefix, person.Confidence);

            // load graylist of first names with confidence values
            confidenceByFirstName = new Dictionary<string, double>();
            foreach (var person in deserialized.Graylist)
                confidenceByFirstName.Add(person.Name, person.Confidence);
        }

        /// <summary>
        /// The prefix check runs after the graylist, so a known prefix overrides the name-based
        /// confidence.
        /// </summary>
        public void CalculateConfidence(string text, IEnumerable<T> annotations) {
            foreach (var annotation in annotations) {

                foreach (var occurrence in annotation.Occurrences) {
                    CalculateGrayListConfidence(occurrence);
                    CalculatePrefixConfidence(text, occurrence);
                }

                // Max throws if an annotation has no occurrences.
                annotation.Confidence = annotation.Occurrences.Max(x => x.Confidence);
            }
        }

        private void CalculateGrayListConfidence(EntityAnnotationOccurrence occurrence) {
            //Get list of first names from DB, if first name on this list
            //give confidence according to list

            var claimedPerson = occurrence.Text;
            var confidence = occurrence.Confidence;
            string[] words = EntityExtractorUtils.Tokenize(claimedPerson);
            if (words.Length >= 2) {
                string firstName = words[0].ToLower();
                if (confidenceByFirstName.ContainsKey(firstName))
                    confidence = confidenceByFirstName[firstName];
                // Longer names lower confidence, e.g. a listed 0.9 name of 3 words gives 0.9 × 2/3
                // = 0.6; two words keep the value.
                confidence *= 2.0 / words.Length;
            } else {
                // Single-word names always get 0.25, whatever their previous confidence.
                confidence = 0.25;
            }

            occurrence.Confidence = confidence;
        }

        private void CalculatePrefixConfidence(string docFullText, EntityAnnotationOccurrence occurrence) {
            //* check if previous token contains a prefix
            var tokens = EntityExtractorUtils.GetPreviousNTokens(docFullText, occurrence, 1);
            if (tokens == null) {
                return;
            }

            // Prefix lookup is exact, so case and trailing punctuation must match the configured
            // prefix.
            if (!string.IsNullOrEmpty(tokens.Last()) && confidenceByPersonPrefix.ContainsKey(tokens.Last())) {
                occurrence.Confidence = confidenceByPersonPrefix[tokens.Last()];
            }
        }
    }
}
