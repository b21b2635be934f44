//; -*- mode: c#;-*-
using CyviRel.Extensibility.IntelligenceServices;

namespace MfOaBoolExpParser
{
    /// <summary>
    /// The value a variable takes in one combination; contextual function variables have none.
    /// </summary>
    public class VariableValueAssignment
    {
        public string Name { get; set; }

        public MetadataSuggestion ValueOrNull { get; set; }

        public VariableValueAssignment(string name, MetadataSuggestion valueOrNull)
        {
            Name = name;
            ValueOrNull = valueOrNull;
        }
    }
}
