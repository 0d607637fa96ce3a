// Stand-in for the Sharpnado.Shadows package, written for this app (members the app uses only).
using System.Diagnostics;

namespace Sharpnado.Shades
{
    /// <summary>
    /// Start-up call of the shadows library. Nothing needs setting up here besides the logging
    /// switches, which the library's own messages follow.
    /// </summary>
    public static class Initializer
    {
        private static bool loggerEnabled;
        private static bool debugLogEnabled;

        public static void Initialize(bool loggerEnable, bool debugLogEnable = false)
        {
            loggerEnabled = loggerEnable;
            debugLogEnabled = debugLogEnable;
            Log("initialized");
        }

        internal static void Log(string message)
        {
            if (loggerEnabled)
            {
                Trace.WriteLine("Sharpnado.Shades: " + message);
            }
        }

        internal static void LogDebug(string message)
        {
            if (loggerEnabled && debugLogEnabled)
            {
                Trace.WriteLine("Sharpnado.Shades [debug]: " + message);
            }
        }
    }
}
