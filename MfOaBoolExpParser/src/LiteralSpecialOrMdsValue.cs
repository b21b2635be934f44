//; -*- mode: c#;-*-
using CyviRel.Extensibility.IntelligenceServices;
using OaBoolExpParser;

namespace MfOaBoolExpParser
{
    /// <summary>
    /// An argument of a contextual function: a string literal, a contextual variable's name, or a
    /// regular variable's metadata suggestion.
    /// </summary>
    public class LiteralSpecialOrMdsValue
    {
        public LiteralSpecialOrMdsValueType Type { get; }

        /// <summary>
        /// The literal text or the contextual variable's name; null for a metadata suggestion.
        /// </summary>
        public string Text { get; }

        public MetadataSuggestion MetadataSuggestion { get; }

        public LiteralSpecialOrMdsValue(string text, LiteralSpecialOrMdsValueType type = LiteralSpecialOrMdsValueType.StringLiteral)
        {
            Text = text;
            Type = type;
        }

        public LiteralSpecialOrMdsValue(MetadataSuggestion metadataSuggestion)
        {
            MetadataSuggestion = metadataSuggestion;
            Type = LiteralSpecialOrMdsValueType.MetadataSuggestion;
        }
    }
}
