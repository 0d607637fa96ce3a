// Stand-in for the Sharpnado.Shadows package, written for this app (members the app uses only).

namespace Sharpnado.Shades
{
    /// <summary>
    /// Start-up call of the shadows library. The stand-in has nothing to set up, so it only
    /// records the call.
    /// </summary>
    public static class Initializer
    {
        public static bool IsInitialized { get; private set; }

        public static void Initialize(bool loggerEnable, bool debugLogEnable = false)
        {
            IsInitialized = true;
        }
    }
}
