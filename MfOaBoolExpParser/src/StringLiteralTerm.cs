//; -*- mode: c#;-*-

namespace MfOaBoolExpParser
{
    class StringLiteralTerm
    {
        /// <summary>
        /// Text between the quotes, with escape sequences such as \" still as written.
        /// </summary>
        public string Value { get; set; }

        public StringLiteralTerm(string value)
        {
            Value = value;
        }
    }
}
