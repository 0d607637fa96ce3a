// Stand-in for the Sharpnado.Tabs package, written for this app (members the app uses only).
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://sharpnado.com", "Sharpnado.Tabs")]

namespace Sharpnado.Tabs
{
    /// <summary>
    /// Start-up call of the tabs library. The stand-in has nothing to set up, so it only
    /// records the call.
    /// </summary>
    public static class Initializer
    {
        public static bool IsInitialized { get; private set; }

        public static void Initialize(bool loggerEnable, bool debugLogEnable)
        {
            IsInitialized = true;
        }
    }
}
