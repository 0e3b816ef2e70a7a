// Stand-in for the CoAP library the program is written against (own code, written from the
// program's call sites): its logging switch. This stand-in writes no log, so the level is only kept.
namespace CoAP.Log
{
    public enum LogLevel
    {
        None
    }

    /// <summary>
    /// Holds the library's log level.
    /// </summary>
    public static class LogManager
    {
        public static LogLevel Level { get; set; }
    }
}
