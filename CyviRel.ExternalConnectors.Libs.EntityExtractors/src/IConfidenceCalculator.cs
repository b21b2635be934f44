/*
 * Contract for assigning confidence to annotations found in the given text.
 */
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;
using System.Collections.Generic;

namespace CyviRel.ExternalConnectors.Libs.EntityExtractors
{
    public interface IConfidenceCalculator<T> where T : EntityAnnotation
    {
        void CalculateConfidence(string text, IEnumerable<T> annotations);
    }
}
