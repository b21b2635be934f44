//; -*- mode: c#;-*-

namespace MfOaBoolExpParser
{
    /// <summary>
    /// A token of a precompiled expression, such as "V3" or "F12", and where it stands.
    /// </summary>
    class PrefixSymbol
    {
        public int Start { get; set; }
        public int Length { get; set; }
        public string Text { get; set; }

        public PrefixSymbol(int start, int length, string text)
        {
            Start = start;
            Length = length;
            Text = text;
        }
    }
}
