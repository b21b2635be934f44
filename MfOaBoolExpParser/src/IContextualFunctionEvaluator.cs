//; -*- mode: c#;-*-
using System.Collections.Generic;

namespace MfOaBoolExpParser
{
    public interface IContextualFunctionEvaluator
    {
        /// <summary>
        /// Implementers decide the boolean outcome of the named function for the given argument
        /// values.
        /// </summary>
        bool EvaluateFunction(string functionName, List<LiteralSpecialOrMdsValue> arguments);
    }
}
