// Stand-in for the device side of Xamarin.Essentials, for the stand-in host (members the app uses only).
using System;
using System.Runtime.InteropServices;

namespace Xamarin.Essentials
{
    public enum DeviceType
    {
        Unknown,
        Physical,
        Virtual
    }

    public readonly struct DevicePlatform
    {
        readonly string name;

        public DevicePlatform(string name) => this.name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public override string ToString() => name ?? string.Empty;
    }

    public readonly struct DeviceIdiom
    {
        readonly string name;

        public DeviceIdiom(string name) => this.name = name;

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");

        public override string ToString() => name ?? string.Empty;
    }

    /// <summary>
    /// This machine, seen as the device the host stands in for.
    /// </summary>
    public static class DeviceInfo
    {
        public static string Model => Environment.MachineName;

        public static string Manufacturer => RuntimeInformation.OSDescription;

        public static string VersionString => Environment.OSVersion.Version.ToString();

        public static DevicePlatform Platform => DevicePlatform.Android;

        public static DeviceIdiom Idiom => DeviceIdiom.Phone;

        public static DeviceType DeviceType => DeviceType.Virtual;
    }
}
