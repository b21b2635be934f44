//; -*- mode: c#;-*-
using System;

namespace MfOaBoolExpParser
{
    public class DebugInfo
    {
        /// <summary>
        /// Set only by the constructor; while it is false, both AddMsgLine overloads do nothing, so
        /// Msg stays empty.
        /// </summary>
        internal bool enabled = false;
        internal String Msg { get; set; } = "";

        public DebugInfo(bool use = false)
        {
            if (use)
            {
                enabled = true;
            }
        }

        internal void AddMsgLine(String msg)
        {
            if (this.enabled)
            {
                // Each call appends to Msg and ends the line with \r\n, whatever the platform.
                Msg += (msg + "\r\n");
            }
        }

        internal void AddMsgLine()
        {
            if (this.enabled)
            {
                Msg += "\r\n";
            }
        }
    }
}
