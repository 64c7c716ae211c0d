// Stand-in for Mono.Android's Bundle and Build.VERSION.
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public bool ContainsKey(string key) => values.ContainsKey(key);

        public string GetString(string key) => values.TryGetValue(key, out var value) ? value as string : null;

        public void PutString(string key, string value)
        {
            values[key] = value;
        }

        public object Get(string key) => values.TryGetValue(key, out var value) ? value : null;

        public void Put(string key, object value)
        {
            values[key] = value;
        }
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        OMr1 = 27
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at API 27 here; Android reports the device's own level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.OMr1;
        }
    }
}
