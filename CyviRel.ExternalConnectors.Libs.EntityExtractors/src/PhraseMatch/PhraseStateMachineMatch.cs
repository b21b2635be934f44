/*
 * Records one phrase found by PhraseStateMachine.FindMatches: the node reached, that node's stored
 * phrase, the text actually matched, and its span. StartIndex is inclusive and EndIndex is
 * exclusive. MatchedText can differ from OutputText in case and spacing.
 */
namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.PhraseMatch
{
    public class PhraseStateMachineMatch
    {
        public PhraseStateMachineNode OutputNode { get; set; }

        public string OutputText { get; set; }

        public string MatchedText { get; set; }

        public int StartIndex { get; set; }

        public int EndIndex { get; set; }

        public PhraseStateMachineMatch(PhraseStateMachineNode outputNode)
        {
            OutputNode = outputNode;
            // The phrase is copied when the object is constructed, so later changes to the node's
            // Phrase are not reflected here.
            OutputText = outputNode.Phrase;
        }

        public PhraseStateMachineMatch(
                PhraseStateMachineNode outputNode,
                string matchedText,
                int startIndex,
                int endIndex) :
                this(outputNode)
        {
            MatchedText = matchedText;
            StartIndex = startIndex;
            EndIndex = endIndex;
        }
    }
}
