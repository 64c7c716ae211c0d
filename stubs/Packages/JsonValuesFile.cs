// Shared by the Plugin.Settings and Plugin.SecureStorage stand-ins: string values kept in a JSON file in the app's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Plugin
{
    static class JsonValuesFile
    {
        // The folder is looked up on each access: the Device points it at the phone's data folder before each launch.
        static string FilePath(string name)
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            return Path.Combine(folder, name + ".json");
        }

        static Dictionary<string, string> Load(string name)
        {
            var path = FilePath(name);
            return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        }

        static void Save(string name, Dictionary<string, string> values)
        {
            File.WriteAllText(FilePath(name), JsonSerializer.Serialize(values));
        }

        public static bool Contains(string name, string key)
        {
            return Load(name).ContainsKey(key);
        }

        public static string Get(string name, string key, string defaultValue)
        {
            return Load(name).TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void Set(string name, string key, string value)
        {
            var values = Load(name);
            values[key] = value;
            Save(name, values);
        }

        public static void Remove(string name, string key)
        {
            var values = Load(name);
            if (values.Remove(key))
            {
                Save(name, values);
            }
        }
    }
}
