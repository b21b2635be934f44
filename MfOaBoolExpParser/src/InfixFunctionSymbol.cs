//; -*- mode: c#;-*-

namespace MfOaBoolExpParser
{
    /// <summary>
    /// A comparison of two tokens, such as "V0==S1", with the list index of each side.
    /// </summary>
    class InfixFunctionSymbol
    {
        public int Start { get; set; }
        public int Length { get; set; }
        public string Op { get; set; }
        public string Lhs { get; set; }
        public string Rhs { get; set; }
        public int LeftRef { get; set; }
        public int RightRef { get; set; }

        public InfixFunctionSymbol(int start, int length, string op, string lhs, string rhs, int leftRef, int rightRef)
        {
            Start = start;
            Length = length;
            Op = op;
            Lhs = lhs;
            Rhs = rhs;
            LeftRef = leftRef;
            RightRef = rightRef;
        }
    }
}
