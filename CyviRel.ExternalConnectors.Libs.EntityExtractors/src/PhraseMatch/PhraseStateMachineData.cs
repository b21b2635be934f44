using System;
using System.Collections;
using System.Collections.Generic;

namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.PhraseMatch
{
    /// <summary>
    /// Holds the graph rooted at a START node of depth 0 and an index from word to the nodes
    /// reached by it.
    /// </summary>
    public class PhraseStateMachineData : IEnumerable<PhraseStateMachineNode>
    {
        /// <summary>
        /// Gives each node a unique id, starting with 0 for the start node.
        /// </summary>
        private long idGen;

        /// <summary>
        /// Node lookup. key: word, value: nodes containing it
        /// </summary>
        public Dictionary<string, IList<PhraseStateMachineNode>> NodeListByWord { get; private set; }

        public PhraseStateMachineNode StartNode { get; set; }

        public PhraseStateMachineData()
        {
            this.StartNode = new PhraseStateMachineNode(this.idGen++, "START", 0);
            this.NodeListByWord = new Dictionary<string, IList<PhraseStateMachineNode>>();
        }

        /// <summary>
        /// Creates a new state node.
        /// </summary>
        /// <param name="type">phrase type.</param>
        /// <param name="depth">depth of the phrase.</param>
        /// <returns>new State node.</returns>
        public PhraseStateMachineNode CreateNewState(string type, int depth)
        {
            return new PhraseStateMachineNode(this.idGen++, type, depth);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        ///     A <see cref="T:System.Collections.Generic.IEnumerator`1" /> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<PhraseStateMachineNode> GetEnumerator()
        {
            // Walks the graph breadth first, starting with the start node itself; every
            // enumeration walks the whole graph, so Count is linear in the number of nodes.
            var queue = new Queue<PhraseStateMachineNode>();
            queue.Enqueue(this.StartNode);
            while (queue.Count > 0)
            {
                PhraseStateMachineNode currentNode = queue.Peek();
                if (currentNode == null)
                {
                    // A null child cannot be walked, so the enumeration stops with an error.
                    throw new InvalidOperationException();
                }

                foreach (var node in currentNode.GetEdges())
                {
                    queue.Enqueue(node);
                }

                yield return queue.Dequeue();
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        ///     An <see cref="T:System.Collections.IEnumerator" /> object that can be used to iterate through the collection.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    } // class
}
