//; -*- mode: c#;-*-

using CyviRelAPI;

using System.Collections.Generic;

namespace MfOaBoolExpParser
{
    class FunctionTerm
    {
        public string Name { get; set; }

        /// <summary>
        /// One entry per comma-separated argument token, kept in call order as raw text.
        /// </summary>
        public List<string> termReferences = new List<string>();

        public FunctionTerm(string name)
        {
            Name = name;
        }
    }
}
