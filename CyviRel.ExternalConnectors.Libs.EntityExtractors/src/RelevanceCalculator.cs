using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Organization;
using System.Collections.Generic;
using System.Linq;

namespace CyviRel.ExternalConnectors.Libs.EntityExtractors
{
    public class RelevanceCalculator<T>
        where T : EntityAnnotation
    {

        public RelevanceCalculator()
        {
        }

        public void CalculateRelevance(string text, IEnumerable<T> annotations)
        {
            foreach(var item in annotations)
            {
                CalculateRelevanceByPosition(text, item);
            }
        }
        /// <summary>
        /// Relevance runs from 0.1 to 1, taken from where the first occurrence starts relative to
        /// the text length.
        /// </summary>
        private void CalculateRelevanceByPosition(string text, T annotation)
        {
            // 0.1 is the minimum relevance a candidate could have
            double relevance = 0.1;

                // For now, we rank only by picking up the first occurrence of the named entity
            double matchPosition = annotation.Occurrences[0].Begin;
                // Empty text gives a division by zero, so the percentile becomes NaN or infinity
                // rather than an error.
                double textCount = text.Length;
                double matchPercentile = matchPosition / textCount;


                // Early in the text ranking - we want to know if the first occurrence of a certain entity
                // is early in the text. We think that this is a sign of relevance, as eg. a date or an 
                // organization that is relevant to the document is more likely to appear early in the document.
                // This is more relevant to eg. documents such as meeting logs than documents such as receipts. 
                // Sometimes (depends on the doc type), the relevant entities may appear in the last part
                // of a document. This is also relevant, as the value range widens - the entity can probably
                // have almost any value from 0.1 to 1 

            if (matchPercentile <= 0.35)
                {
                    relevance = 1 - matchPercentile;                    
                }

                // Late in the text ranking - if the first occurrence of a certain entity is
                // late in the text
                else if (matchPercentile >= 0.85)
                {
                    relevance = matchPercentile;
                }

            annotation.Relevance = relevance;
        
        }
    }
}
