// Stand-in for Plugin.SecureStorage: the app's secret values, kept in a JSON file of their own in the app's data folder.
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
        /// <summary>
        /// Values sit in unencrypted JSON and StoragePassword goes unread; the Android plugin keeps
        /// them in a keystore locked by it.
        /// </summary>
        public static string StoragePassword { get; set; }

        const string FileName = "SecureStorage";

        public bool HasKey(string key)
        {
            return JsonValuesFile.Contains(FileName, key);
        }

        public string GetValue(string key, string defaultValue = null)
        {
            return JsonValuesFile.Get(FileName, key, defaultValue);
        }

        public void SetValue(string key, string value)
        {
            JsonValuesFile.Set(FileName, key, value);
        }

        public void DeleteKey(string key)
        {
            JsonValuesFile.Remove(FileName, key);
        }
    }
}
