// Stand-in for Plugin.Settings (Xam.Plugins.Settings): string settings kept in a JSON file in the app's data folder.
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        bool Contains(string key, string fileName = null);
        /// <summary>
        /// Only string values are kept here, whereas the plugin has overloads for bool, int,
        /// double, DateTime and other types.
        /// </summary>
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        void AddOrUpdateValue(string key, string value, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new SettingsImplementation();
    }

    class SettingsImplementation : ISettings
    {
        public bool Contains(string key, string fileName = null)
        {
            return JsonValuesFile.Contains(fileName ?? "Settings", key);
        }

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null)
        {
            return JsonValuesFile.Get(fileName ?? "Settings", key, defaultValue);
        }

        public void AddOrUpdateValue(string key, string value, string fileName = null)
        {
            JsonValuesFile.Set(fileName ?? "Settings", key, value);
        }
    }
}
