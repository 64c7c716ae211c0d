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

        public static Dictionary<string, string> Load(string name)
        {
            var path = FilePath(name);
            return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        }

        public static void Save(string name, Dictionary<string, string> values)
        {
            File.WriteAllText(FilePath(name), JsonSerializer.Serialize(values));
        }
    }
}
