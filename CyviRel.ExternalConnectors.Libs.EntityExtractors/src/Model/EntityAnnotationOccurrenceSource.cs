namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.Model
{
    /// <summary>
    /// Where a certain occurrence comes from.
    /// </summary>
    public class EntityAnnotationOccurrenceSource
    {
        /// <summary>
        /// The source of the occurrence, e.g. "Vehicle registration code model".
        /// </summary>
        public string Source { get; set; }
        /// <summary>
        /// A confidence between 0.0 (low confidence) and 1.0 (high confidence).
        /// </summary>
        public double Confidence { get; set; }

        /// <summary>
        /// Both fields are a string and a double, so a member-wise copy is enough.
        /// </summary>
        public object Clone()
        {
            return new EntityAnnotationOccurrenceSource
            {
                Source = Source,
                Confidence = Confidence,
            };
        }
    }
}
