// Stand-in for the Sharpnado.Tabs package, written for this app (members the app uses only).
using System.Diagnostics;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://sharpnado.com", "Sharpnado.Tabs")]

namespace Sharpnado.Tabs
{
    /// <summary>
    /// Start-up call of the tabs library. Nothing needs setting up here besides the logging
    /// switches, which the tab host and view switcher follow for their messages.
    /// </summary>
    public static class Initializer
    {
        private static bool loggerEnabled;
        private static bool debugLogEnabled;

        public static void Initialize(bool loggerEnable, bool debugLogEnable)
        {
            loggerEnabled = loggerEnable;
            debugLogEnabled = debugLogEnable;
            Log("initialized");
        }

        internal static void Log(string message)
        {
            if (loggerEnabled)
            {
                Trace.WriteLine("Sharpnado.Tabs: " + message);
            }
        }

        internal static void LogDebug(string message)
        {
            if (loggerEnabled && debugLogEnabled)
            {
                Trace.WriteLine("Sharpnado.Tabs [debug]: " + message);
            }
        }
    }
}
