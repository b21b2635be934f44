/*
 * Describes the shape of the person resources JSON: a graylist of first names and a list of name
 * prefixes, each with a confidence.
 */
namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.Person {

    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// PersonConfidenceCalculator adds every name and prefix to a Dictionary, so duplicates make
    /// its constructor throw. It looks names up lower-cased, so graylist names must be lower-case
    /// to match.
    /// </summary>
    public class PersonConfiguration {

        [JsonProperty(PropertyName = "graylist")]
        public List<GraylistEntry> Graylist { get; set; }

        [JsonProperty(PropertyName = "prefixes")]
        public List<PersonPrefix> Prefixes { get; set; }

        public class PersonPrefix {

            [JsonProperty(PropertyName = "prefix")]
            public string Prefix { get; set; }

            [JsonProperty(PropertyName = "confidence")]
            public double Confidence { get; set; }
        }

        public class GraylistEntry {

            [JsonProperty(PropertyName = "name")]
            public string Name { get; set; }

            [JsonProperty(PropertyName = "confidence")]
            public double Confidence { get; set; }
        }
    }
}
