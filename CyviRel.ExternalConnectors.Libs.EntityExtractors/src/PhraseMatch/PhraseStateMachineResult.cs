/*
 * Holds one phrase result: its text, type, edge factor and per-document weights. The constructor
 * keeps the given weight map reference, so later changes to that map show through
 * WeightByDocumentId.
 */
namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.PhraseMatch {
    using System.Collections.Generic;

    public class PhraseStateMachineResult {
        public string Phrase { get; set; }
        public string Type { get; set; }
        public int EdgeFactor { get; set; }
        public IDictionary<string, double> WeightByDocumentId { get; set; }

        public PhraseStateMachineResult(string phrase, string type, int edgeFactor, IDictionary<string, double> weightByDocumentId) {
            Phrase = phrase;
            Type = type;
            EdgeFactor = edgeFactor;
            WeightByDocumentId = weightByDocumentId;
        }
    }
}
