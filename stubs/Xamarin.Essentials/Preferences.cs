// Stand-in for Xamarin.Essentials, written from the app's calls (not the plug-in's source).
// Preferences keeps string values in a flat JSON file under AppDataDirectory, so they survive app restarts.
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Every call reads or rewrites the whole file under one lock, and Set with null stores a null
    /// that Get returns, where Xamarin.Essentials removes the key.
    /// </summary>
    public static class Preferences
    {
        private static readonly object Gate = new object();

        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        public static string Get(string key, string defaultValue)
        {
            lock (Gate)
            {
                return Load().TryGetValue(key, out string value) ? value : defaultValue;
            }
        }

        public static void Set(string key, string value)
        {
            lock (Gate)
            {
                Dictionary<string, string> values = Load();
                values[key] = value;
                Save(values);
            }
        }

        public static void Remove(string key)
        {
            lock (Gate)
            {
                Dictionary<string, string> values = Load();
                values.Remove(key);
                Save(values);
            }
        }

        private static Dictionary<string, string> Load()
        {
            return File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath, Encoding.UTF8))
                : new Dictionary<string, string>();
        }

        private static void Save(Dictionary<string, string> values)
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values), Encoding.UTF8);
        }
    }
}
