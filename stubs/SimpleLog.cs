// Stand-in for the host's logging library (CyviRel.SimpleLog), which cannot be had here:
// only the members that the parts use.
namespace CyviRel.SimpleLog
{
    /// <summary>
    /// Log levels, from the most verbose to the least.
    /// </summary>
    public enum VerbosityOptions
    {
        Debug,
        Informative,
        Info,
        Warning,
        Error,
        Exception
    }

    /// <summary>
    /// Receives one log message with its level.
    /// </summary>
    public delegate void AddMsgDelegate(string message, VerbosityOptions verbosity);

    /// <summary>
    /// The stored logging settings; the parts only carry it in their configurations.
    /// </summary>
    public class LoggingConfiguration
    {
    }
}
