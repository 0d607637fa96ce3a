// Stand-in for the device side of Xamarin.Essentials, for the stand-in host (members the app uses only).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Key/value preferences kept in a JSON file of the host's data folder.
    /// </summary>
    public static class Preferences
    {
        static readonly object gate = new object();

        /// <summary>
        /// The folder of the preferences file; the host sets it to its data folder.
        /// </summary>
        public static string StorageFolder { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        static string FilePath => Path.Combine(StorageFolder, "preferences.json");

        static Dictionary<string, string> Load()
        {
            return System.IO.File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(System.IO.File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }

        public static string Get(string key, string defaultValue)
        {
            lock (gate)
            {
                return Load().TryGetValue(key, out string value) ? value : defaultValue;
            }
        }

        public static void Set(string key, string value)
        {
            lock (gate)
            {
                var values = Load();
                values[key] = value;
                Directory.CreateDirectory(StorageFolder);
                System.IO.File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
            }
        }
    }
}
