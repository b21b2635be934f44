using System;
using System.Collections.Generic;
using System.Linq;

namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.Model
{
    /// <summary>
    /// A found entity: its value, type, confidence and relevance, and the places in the text where
    /// it occurs.
    /// </summary>
    public class EntityAnnotation : ICloneable
    {
        /// <summary>
        /// Makes an annotation with one occurrence of the given span, whose single source names
        /// where it was found.
        /// </summary>
        public EntityAnnotation(string text, string type, string sourceName, int begin, int end, double confidence)
        {
            Text = text;
            Type = type;
            Confidence = confidence;
            Occurrences = new List<EntityAnnotationOccurrence>
            {
                new EntityAnnotationOccurrence
                {
                    Text = text,
                    Begin = begin,
                    End = end,
                    Confidence = confidence,
                    Sources = new List<EntityAnnotationOccurrenceSource>
                    {
                        new EntityAnnotationOccurrenceSource { Source = sourceName, Confidence = confidence }
                    }
                }
            };
        }

        /// <summary>
        /// The (possibly normalized) value of the entity.
        /// </summary>
        public string Text { get; set; }

        public string Type { get; set; }

        /// <summary>
        /// A confidence between 0.0 (low confidence) and 1.0 (high confidence).
        /// </summary>
        public double Confidence { get; set; }

        public double Relevance { get; set; }

        public List<EntityAnnotationOccurrence> Occurrences { get; set; }

        /// <summary>
        /// Returns a copy of the same type whose occurrences are clones, so merging into the copy
        /// leaves this one untouched.
        /// </summary>
        public object Clone()
        {
            var clone = (EntityAnnotation)MemberwiseClone();
            clone.Occurrences = Occurrences.Select(o => (EntityAnnotationOccurrence)o.Clone()).ToList();
            return clone;
        }
    }
}
