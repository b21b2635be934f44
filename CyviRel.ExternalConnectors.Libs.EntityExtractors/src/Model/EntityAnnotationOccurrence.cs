using System;
using System.Collections.Generic;
using System.Linq;

namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.Model
{
    /// <summary>
    /// A single occurrence of a found entity (e.g. the text that was matched).
    /// </summary>
    public class EntityAnnotationOccurrence : ICloneable
    {
        /// <summary>
        /// The actual matched text.
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// The position of the first character in the source text.
        /// </summary>
        public int Begin { get; set; }
        /// <summary>
        /// The position of the character after the last character in the source text.
        /// </summary>
        public int End { get; set; }
        /// <summary>
        /// A confidence between 0.0 (low confidence) and 1.0 (high confidence).
        /// </summary>
        public double Confidence { get; set; }
        /// <summary>
        /// Possible sources.
        /// </summary>
        public List<EntityAnnotationOccurrenceSource> Sources { get; set; }

        /// <summary>
        /// Set inside this assembly only; it is copied by Clone but not exposed to callers.
        /// </summary>
        internal bool IsFinal { get; set; }

        /// <summary>
        /// Returns a new occurrence whose Sources list holds clones of each source, so changing the
        /// copy's list or its entries leaves this one untouched. Throws if Sources is null.
        /// </summary>
        public object Clone()
        {
            return new EntityAnnotationOccurrence
            {
                Text = Text,
                Begin = Begin,
                End = End,
                Confidence = Confidence,
                Sources = Sources.Select(t => (EntityAnnotationOccurrenceSource) t.Clone()).ToList(),
                IsFinal = IsFinal,
            };
        }
    }
}
