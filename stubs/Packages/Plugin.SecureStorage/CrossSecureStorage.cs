// Stand-in for Plugin.SecureStorage: the app's secret values, kept in a JSON file of their own in the app's data folder.
using System.Collections.Generic;
using Plugin.SecureStorage.Abstractions;

namespace Plugin.SecureStorage.Abstractions
{
    public interface ISecureStorage
    {
        bool HasKey(string key);
        string GetValue(string key, string defaultValue = null);
        void SetValue(string key, string value);
        void DeleteKey(string key);
    }
}

namespace Plugin.SecureStorage
{
    public static class CrossSecureStorage
    {
        public static ISecureStorage Current { get; } = new SecureStorageImplementation();
    }

    public class SecureStorageImplementation : ISecureStorage
    {
        public static string StoragePassword { get; set; }

        const string FileName = "SecureStorage";

        static Dictionary<string, string> Load() => JsonValuesFile.Load(FileName);

        static void Save(Dictionary<string, string> values) => JsonValuesFile.Save(FileName, values);

        public bool HasKey(string key)
        {
            return Load().ContainsKey(key);
        }

        public string GetValue(string key, string defaultValue = null)
        {
            return Load().TryGetValue(key, out var value) ? value : defaultValue;
        }

        public void SetValue(string key, string value)
        {
            var values = Load();
            values[key] = value;
            Save(values);
        }

        public void DeleteKey(string key)
        {
            var values = Load();
            if (values.Remove(key))
            {
                Save(values);
            }
        }
    }
}
