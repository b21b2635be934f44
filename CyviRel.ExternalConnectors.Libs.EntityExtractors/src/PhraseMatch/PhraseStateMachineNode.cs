/*
 * Holds one node of a word-keyed phrase trie. Child edges are keyed by word, and each node has a
 * parent link, a failure link and a set of nodes whose failure link points back to it. Each node
 * counts the phrase variations that reached it and sums weights per document id.
 * GetAllWeightByDocumentId merges its own weights with those of the incoming failure nodes.
 */
namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.PhraseMatch {

    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    public class PhraseStateMachineNode {
        public long NodeId { get; private set; }

        public string PhraseType { get; set; }

        private string phrase;
        public string Phrase {
            // Returns the most frequent variation: for {"Foo":1, "foo":3} it returns "foo". On a
            // tie, the entry later in the dictionary's enumeration wins. The setter always records
            // its value, so the map is empty only if a caller clears it.
            get {
                var phrase = this.phrase;

                if (FrequencyByPhraseVariation.Any())
                    phrase = FrequencyByPhraseVariation.Aggregate((l, r) => (l.Value > r.Value) ? l : r).Key;

                return phrase;
            }
            // Setting the phrase discards all counted variations and restarts with the new value
            // at count 1.
            set {
                phrase = value;
                FrequencyByPhraseVariation.Clear();
                AddToPhraseVariations(value);
            }
        }

        public int Depth { get; set; }
        public bool OutputState { get; set; }

        // Map to contain the (docId + weight) for this node
        public IDictionary<string, double> WeightByDocumentId { get; private set; }
        // Map to contain the frequency of each phrase variation of this node
        public IDictionary<string, int> FrequencyByPhraseVariation { get; private set; }
        // Map to contain the edge associated with this node
        public IDictionary<string, PhraseStateMachineNode> NodeByWord { get; private set; }

        // Failure function of this node
        public PhraseStateMachineNode FailureFunction { get; set; }
        // Parent node of this node
        public PhraseStateMachineNode ParentNode { get; set; }
        // Set of incoming failure functions
        public ISet<PhraseStateMachineNode> IncomingFailureFunctions { get; set; }

        // Constructor
        public PhraseStateMachineNode(long id, string type, int depth) {
            NodeId = id;
            PhraseType = type;

            // Must be created before Phrase is assigned, because the setter clears and adds to
            // this map.
            FrequencyByPhraseVariation = new Dictionary<string, int>();
            Phrase = "";
            Depth = depth;

            OutputState = false;

            WeightByDocumentId = new Dictionary<string, double>();
            NodeByWord = new Dictionary<string, PhraseStateMachineNode>();

            IncomingFailureFunctions = new HashSet<PhraseStateMachineNode>();
        }

        /// <summary>
        /// After Phrase = "abc", two more calls with "abc" leave its count at 3.
        /// </summary>
        public void AddToPhraseVariations(string phrase) {
            if (FrequencyByPhraseVariation.ContainsKey(phrase))
                FrequencyByPhraseVariation[phrase] = FrequencyByPhraseVariation[phrase] + 1;
            else
                FrequencyByPhraseVariation.Add(phrase, 1);
        }

        public ICollection<PhraseStateMachineNode> GetEdges() {
            return NodeByWord.Values;
        }

        public bool ContainsEdge(string word) {
            return NodeByWord.ContainsKey(word);
        }

        /// <summary>
        /// Returns null when no edge exists for the word.
        /// </summary>
        public PhraseStateMachineNode GetEdge(string word) {
            NodeByWord.TryGetValue(word, out var phraseStateMachineNode);
            return phraseStateMachineNode;
        }

        /// <summary>
        /// The first node added for a word is kept, and later nodes for the same word are silently
        /// ignored.
        /// </summary>
        public void AddToEdgeList(string word, PhraseStateMachineNode node) {
            if (!ContainsEdge(word)) {
                NodeByWord.Add(word, node);
            }
        }

        /// <summary>
        /// Weights add up: adding ("d1", 0.5) twice stores 1.0.
        /// </summary>
        public void AddToDocList(string docId, double weight) {
            if (WeightByDocumentId.ContainsKey(docId))
                WeightByDocumentId[docId] = weight + WeightByDocumentId[docId];
            else
                WeightByDocumentId.Add(docId, weight);
        }

        // Get document map
        public IDictionary<string, double> GetAllWeightByDocumentId() {
            // Returns a new dictionary. The node's own weight is kept for a shared document id and
            // is not summed with a failure node's weight. Only the direct own weights of each
            // incoming node are read: if this node has d1=2 and an incoming node has d1=5 and
            // d2=1, the result is d1=2, d2=1.
            IDictionary<string, double> docList = new Dictionary<string, double>();

            foreach (var doc in WeightByDocumentId) {
                if (!docList.ContainsKey(doc.Key)) {
                    docList.Add(doc);
                }
            }
            foreach (var failNode in IncomingFailureFunctions) {
                foreach (var node in failNode.WeightByDocumentId) {
                    if (!docList.ContainsKey(node.Key)) {
                        docList.Add(node);
                    }
                }
            }

            return docList;
        }

        /// <summary>
        /// The set ignores a node that is already present.
        /// </summary>
        public void AddIncomingFailureFunction(PhraseStateMachineNode node) {
            IncomingFailureFunctions.Add(node);
        }

        public void AddIncomingFailureFunctions(IEnumerable<PhraseStateMachineNode> nodes) {
            foreach (var node in nodes) {
                IncomingFailureFunctions.Add(node);
            }
        }

        // Prints the node, child nodes and the details associated
        public override string ToString() {
            // A missing failure node or parent prints as an empty value after its label.
            var value = new StringBuilder("")
                .Append("NodeID = ").Append(NodeId).Append(System.Environment.NewLine)
                .Append(Phrase).Append(System.Environment.NewLine)
                .Append("Depth = ").Append(Depth).Append(System.Environment.NewLine)
                .Append("Type = ").Append(PhraseType).Append(System.Environment.NewLine);

            if (NodeByWord.Count > 0)
                value.Append("EdgeList = ").Append(string.Join(", ", NodeByWord.Keys)).Append(System.Environment.NewLine);

            value.Append("Doc List = ").Append(string.Join(", ", WeightByDocumentId)).Append(System.Environment.NewLine)
            .Append("OutputState(Y/N) = ").Append(OutputState).Append(System.Environment.NewLine)
            .Append("Failure Node = ").Append(FailureFunction?.NodeId).Append(System.Environment.NewLine)
            .Append("Parent Node = ").Append(ParentNode?.NodeId).Append(System.Environment.NewLine);

            return value.ToString();
        }
    }
}
