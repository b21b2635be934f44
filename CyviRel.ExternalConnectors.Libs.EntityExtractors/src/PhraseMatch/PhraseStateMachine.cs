using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CyviRel.ExternalConnectors.Libs.StringUtilities.Extensions;

namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.PhraseMatch
{
    /// <summary>
    /// PhraseStateMachine class is a datastructire that is used for finding 
    /// strings i.e. words, sentences and phrases from the given text. This class
    /// allows two-way adding. You can use this class as static using only start node.
    /// </summary>
    public class PhraseStateMachine
    {

        /// <summary>
        /// Data structure that stores the state-machine data.
        /// </summary>
        public PhraseStateMachineData Data { get; set; }

        /// <summary>
        /// Delimiter used when joining words into phrases.
        /// </summary>
        public string PhraseDelimiter { get; set; } = " ";

        /// <summary>
        /// True, if adding a phrase returns the output phrases sharing its words.
        /// </summary>
        public bool ReturnAfterAddition { get; set; } = true;

        /// <summary>
        /// Normalizer function for objects.
        /// </summary>
        public Func<string, string> Normalizer { get; set; } = t => t.ToLower();

        /// <summary>
        /// Only AddPhrase takes this lock; FindMatches and the bulk-load methods do not.
        /// </summary>
        private readonly object syncLock = new object();
        private bool enableBulkLoad;


        /// <summary>
        /// Constructor.
        /// </summary>
        public PhraseStateMachine()
        {
            Data = new PhraseStateMachineData();
        }

        /// <summary>
        /// Returns starting node of the state machine graph.
        /// </summary>
        /// <returns>State node, starting node.</returns>
        public PhraseStateMachineNode GetStartNode()
        {
            return Data.StartNode;
        }

        /// <summary>
        /// Returns the number of the nodes in state machine graph.
        /// </summary>
        /// <returns>count of graph nodes.</returns>
        public int GetNodeCount()
        {
            return Data.Count();
        }

        /// <summary>
        /// Returns the number of edges in the state machine.
        /// </summary>
        public int GetEdgeCount()
        {
            // The graph is a tree with every node reachable from the start, so edges equal nodes
            // minus one.
            int count = GetNodeCount();
            if (count > 0) return count - 1;
            return count;
        }

        /// <summary>
        /// Adds new phrase to the state machine data.
        /// </summary>
        /// <param name="docId">document id of the phrase.</param>
        /// <param name="phrase">added phrase to the state machine.</param>
        /// <param name="type">phrase type.</param>
        /// <returns>all variations of the phrase.</returns>
        public IDictionary<string, PhraseStateMachineResult> AddPhrase(
                string docId, string phrase,
                string type, double weight)
        {
            return AddPhrase(docId, phrase, type, weight, false);
        }

        /// <summary>
        /// Add a new phrase to the state machine.
        /// </summary>
        /// <param name="docId">documentid of the phrase.</param>
        /// <param name="phrase">phrase that is added to the node.</param>
        /// <param name="type">phrase type.</param>
        /// <param name="weight">weight of the entry</param>
        /// <param name="docIdInOutputStateOnly">true, if docId is only added to the output state.</param>
        /// <returns>Dictionary of the added phrase.</returns>
        public IDictionary<string, PhraseStateMachineResult> AddPhrase(
                string docId, string phrase, string type, 
                double weight, bool docIdInOutputStateOnly)
        {
            // The state walk, the index and the failure links are changed together, so additions
            // are serialized.
            lock (this.syncLock)
            {
                var outputPhrases = new Dictionary<string, PhraseStateMachineResult>();

                var words = this.SplitPhrase(phrase);

                var currentState = this.GetStartNode();
                var currentPhrase = "";

                for (int i = 0; i < words.Length; i++)
                {
                    var word = words[i];
                    var normalizedWord = this.Normalizer(word);
                    // At the start node a new phrase begins, so the text built so far is dropped.
                    if (currentState.Equals(this.GetStartNode()))
                    {
                        currentPhrase = word;
                    }
                    else
                    {
                        currentPhrase = currentPhrase + this.PhraseDelimiter + word;
                    }

                    // Check if the current edge/word exists as an edge in the 
                    // node/state
                    var stateExists = currentState.ContainsEdge(normalizedWord);
                    PhraseStateMachineNode goingTo;
                    if (!stateExists)
                    {
                        // New node with new edge.
                        goingTo = this.Data.CreateNewState(type, currentState.Depth + 1);

                        // Add edge to the current state.
                        currentState.AddToEdgeList(normalizedWord, goingTo);
                        // Go to the new added node.
                        // Set phrase to the node
                        goingTo.Phrase = currentPhrase;
                    }
                    else
                    {
                        // Node with the current edge exists
                        goingTo = currentState.GetEdge(normalizedWord);
                    }

                    // Set parent node to the state.
                    goingTo.ParentNode = currentState;
                    if (i < words.Length - 1)
                    {
                        currentState = goingTo;
                    }
                    else
                    {
                        goingTo.OutputState = true;
                        // With this flag only the final node gets the docId; otherwise every node
                        // on the path gets it, the final one included.
                        if (docIdInOutputStateOnly)
                        {
                            goingTo.AddToDocList(docId, weight);
                        }
                        // Resetting to the start makes the next iteration begin a new phrase; this
                        // only happens after the last word.
                        currentState = this.GetStartNode();
                    }

                    if (!docIdInOutputStateOnly)
                    {
                        goingTo.AddToDocList(docId, weight);
                    }

                    if (!stateExists)
                    {
                        // Depth is always at least 1 here, so every new node is indexed under its
                        // normalized word, the key of its edge.
                        if (goingTo.Depth > 0)
                        {
                            // Add to the index.
                            this.AddToIndex(normalizedWord, goingTo);
                        }

                        /*
						 * Check for collision
						 */
                        if (this.IndexContains(normalizedWord) && !this.enableBulkLoad)
                        {
                            var nodeList = this.GetListFromIndex(normalizedWord);
                            foreach (var node in nodeList)
                            {
                                // Depth-1 nodes always fail back to the start, so only deeper
                                // nodes need a recomputed link.
                                if (node.Depth > 1)
                                {
                                    CalculateFailureTransition(node, normalizedWord);
                                }
                                else
                                {
                                    // If there is a matching node with depth = 1, the 1. point of the state machine
                                    // is the starting difference. 
                                    goingTo.FailureFunction = GetStartNode();
                                }
                            }
                        }
                    }

                    // Reports every complete phrase whose node is indexed under a word of the new
                    // phrase, including the phrase just added.
                    if (this.ReturnAfterAddition && this.IndexContains(normalizedWord))
                    {
                        var sharedNodeList = this.GetListFromIndex(normalizedWord);

                        foreach (var node in sharedNodeList)
                        {
                            if (node.OutputState)
                            {
                                if (!outputPhrases.ContainsKey(node.Phrase))
                                {
                                    outputPhrases.Add(node.Phrase,
                                            new PhraseStateMachineResult(
                                                    node.Phrase, node.PhraseType,
                                                    node.GetEdges().Count,
                                                    node.GetAllWeightByDocumentId()));
                                }
                            }
                        }
                    }
                }

                return outputPhrases;
            }
        }

        /// <summary>
        /// Calculate the failure function for the state machine after bulkload.
        /// </summary>
        public void CalcFailureAfterBulkLoad()
        {
            // Does nothing unless SetBulkLoad was called; afterwards bulk load is off and each
            // addition updates failure links at once.
            if (this.enableBulkLoad)
            {
                var queue = new Queue<PhraseStateMachineNode>();
                PhraseStateMachineNode startNode = this.GetStartNode();
                if (startNode.GetEdges().Count > 0)
                {
                    foreach (var node in startNode.GetEdges())
                    {
                        node.FailureFunction = startNode;
                        queue.Enqueue(node);
                    }
                }
                // Breadth-first order makes every parent's failure link ready before its
                // children's links are computed.
                while (queue.Count > 0)
                {
                    var currentState = queue.Dequeue();
                    if (currentState.GetEdges().Count > 0)
                    {
                        foreach (var entry in currentState.NodeByWord)
                        {
                            queue.Enqueue(entry.Value);
                            this.CalculateFailureTransition(entry.Value, entry.Key);
                        }
                    }
                }

                this.enableBulkLoad = false;
            }
        }

        /// <summary>
        /// 	Calculate the failure transition in the state machine.
        /// </summary>
        /// <param name="state">Phrase node.</param>
        /// <param name="edge">Edge of the node.</param>
        private void CalculateFailureTransition(PhraseStateMachineNode state, string edge)
        {
            // Follows the failure chain from the parent's failure target until a state with the
            // edge, or the start, is reached.
            var fallbackState = state.ParentNode.FailureFunction;
            while (!fallbackState.Equals(this.GetStartNode()) && !fallbackState.ContainsEdge(edge))
            {
                fallbackState = fallbackState.FailureFunction;
            }

            if (!fallbackState.ContainsEdge(edge) && fallbackState.Equals(this.GetStartNode()))
            {
                state.FailureFunction = this.GetStartNode();
            }
            else if (fallbackState.ContainsEdge(edge))
            {
                PhraseStateMachineNode failureTarget = fallbackState.GetEdge(edge);
                state.FailureFunction = failureTarget;
                failureTarget.AddIncomingFailureFunction(state);

                // Passes the incoming failure links up along the target's failure chain until it
                // reaches the start.
                while (!failureTarget.FailureFunction.Equals(this.GetStartNode()))
                {
                    PhraseStateMachineNode nextTarget = failureTarget.FailureFunction;
                    nextTarget.AddIncomingFailureFunctions(failureTarget.IncomingFailureFunctions);
                    failureTarget = nextTarget;
                }
            }
            else
            {
                state.FailureFunction = this.GetStartNode();
            }
        }

        /// <summary>
        /// 	Add state to the index.
        /// </summary>
        private void AddToIndex(string word, PhraseStateMachineNode node)
        {
            if (!this.IndexContains(word))
            {
                // The index is keyed by the normalized word, as the edges are, so differently
                // cased words share an entry.
                this.Data.NodeListByWord.Add(word, new List<PhraseStateMachineNode>());
            }
            this.Data.NodeListByWord.TryGetValue(word, out var list);
            list.Add(node);
        }

        /// <summary>
        /// 	Get a phraseStateMachineNode list from the index by its word.
        /// </summary>
        /// <returns>list of nodeStateMachineNodes that are indexed in by the word.</returns>
        private IList<PhraseStateMachineNode> GetListFromIndex(string word)
        {
            // Returns a new list ordered by depth, shallowest first; the stored list is left
            // untouched.
            IList<PhraseStateMachineNode> nodeList = new List<PhraseStateMachineNode>();
            IList<PhraseStateMachineNode> newList = new List<PhraseStateMachineNode>();
            IDictionary<int, int> sortHelper = new Dictionary<int, int>();

            if (this.IndexContains(word))
            {
                this.Data.NodeListByWord.TryGetValue(word, out nodeList);
            }
            foreach (var node in nodeList)
            {
                // The keys are list positions; IndexOf returns the first equal node, so a node
                // stored twice makes Add throw.
                sortHelper.Add(nodeList.IndexOf(node), node.Depth);
            }
            // do sorting
            foreach (var entry in from entry in sortHelper orderby entry.Value ascending select entry)
            {
                newList.Add(nodeList.ElementAt(entry.Key));
            }
            return newList;
        }

        /// <summary>
        /// 	Check if index contains a certain word.
        /// </summary>
        /// <returns>true if index contains the word, false otherwise.</returns>
        private bool IndexContains(string word)
        {
            return this.Data.NodeListByWord.ContainsKey(word);
        }

        /// <summary>
        /// Set bulkload.
        /// </summary>
        public void SetBulkLoad()
        {
            this.enableBulkLoad = true;
        }

        /// <summary>
        /// 	Splits the phrase to words.
        /// </summary>
        /// <returns>String array of words.</returns>
        private string[] SplitPhrase(string phrase)
        {
            return phrase.SplitByWhitespace();
        }

        /// <summary>
        /// Finds the phrases of the state machine in the given text.
        /// </summary>
        public IList<PhraseStateMachineMatch> FindMatches(string text)
        {
            return FindMatches(text, t => t);
        }

        /// <summary>
        /// Matches whitespace-separated tokens against the machine, following failure links on a
        /// mismatch.
        /// </summary>
        public IList<S> FindMatches<S>(string text, Func<PhraseStateMachineMatch, S> transformer)
        {
            IList<S> resultList = new List<S>();


            PhraseStateMachineNode startNode = GetStartNode();
            PhraseStateMachineNode currentNode = startNode;
            int startIndex = 0;
            MatchCollection matches;
            try
            {
                // If matching times out the result is empty, not partial.
                matches = new Regex(
                        @"[^\s]+",
                        RegexOptions.None,
                        TimeSpan.FromSeconds(10)).Matches(text);
            }
            catch (RegexMatchTimeoutException)
            {
                return resultList;
            }
            int tokenCount = 0;
            foreach (Match match in matches)
            {
                // Tokens are counted, so a match's span begins at the first of the phrase's Depth
                // tokens, also after a failure jump.
                tokenCount++;

                PhraseStateMachineNode returnState = null;
                string word = Normalizer(match.Value);

                if (currentNode.ContainsEdge(word))
                {
                    returnState = currentNode.GetEdge(word);
                }
                else
                {
                    // try match against failure transition
                    currentNode = currentNode.FailureFunction;
                    // Stops when a failure link is null, so the start node's own null link ends
                    // the search and the next word starts over from the start.
                    for (; currentNode != null; currentNode = currentNode.FailureFunction)
                    {
                        if (currentNode.ContainsEdge(word))
                        {
                            returnState = currentNode.GetEdge(word);
                            break;
                        }
                    }
                    if (returnState == null)
                    {
                        returnState = startNode;
                    }
                }

                // The longest phrase that ends at this token is reported: the state's own, or else
                // the first on its failure chain, such as a shorter phrase that ends inside a
                // longer, unfinished one.
                var outputState = returnState;
                while (outputState != null && !outputState.OutputState)
                {
                    outputState = outputState.FailureFunction;
                }
                if (outputState != null)
                {
                    int endIndex = match.Index + match.Length;
                    startIndex = matches[tokenCount - outputState.Depth].Index;

                    var entry = new PhraseStateMachineMatch(
                            outputState,
                            text.Substring(startIndex, endIndex - startIndex),
                            startIndex,
                            endIndex);

                    resultList.Add(transformer(entry));
                }

                currentNode = returnState;
            }

            return resultList;
        }
    } // class
}
