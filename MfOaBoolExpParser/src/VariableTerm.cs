//; -*- mode: c#;-*-

namespace MfOaBoolExpParser
{
    class VariableTerm
    {
        /// <summary>
        /// Variable name without the leading $, compared case-sensitively with assignment names.
        /// </summary>
        public string Name { get; set; }

        public VariableTerm(string name) 
        {
            Name = name;
        }
    }
}
