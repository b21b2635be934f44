namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.Eduction {

    using System.Collections.Generic;

    /// <summary>
    /// Configuration for running a single IDOL Eduction command to extract info from document plaintext
    /// </summary>
    public class IdolEductionInvocationConfiguration {
        /// <summary>
        /// Only the file names are passed to the tool, which runs with its own directory as the
        /// working directory.
        /// </summary>
        public HashSet<string> GrammarFiles { get; set;  } = new HashSet<string>();
        public HashSet<string> Entities { get; set; } = new HashSet<string>();
    }
}
