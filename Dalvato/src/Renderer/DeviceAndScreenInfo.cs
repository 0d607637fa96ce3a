namespace Dalvato.Renderer
{
    /// <summary>
    /// The device and screen data sent with a feedback.
    /// </summary>
    public class DeviceAndScreenInfo
    {
        public string Device { get; set; }
        public string Manufacturer { get; set; }
        public string Version { get; set; }
        public string Platform { get; set; }
        public string Idiom { get; set; }
        public string DeviceType { get; set; }
        public string ScreenWidth { get; set; }
        public string ScreenHeight { get; set; }
        public string ScreenDensity { get; set; }
    }
}
