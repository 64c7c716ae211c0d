// Stand-in for Mono.Android's Context, Intent, IntentFilter, BroadcastReceiver and RestrictionsManager.
using System;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    public abstract class Context
    {
        public const string RestrictionsService = "restrictions";
        public const string TelephonyService = "phone";

        public abstract Resources Resources { get; }
        public abstract PackageManager PackageManager { get; }
        public abstract string PackageName { get; }
        public abstract object GetSystemService(string name);
        public abstract void StartActivity(Intent intent);
        public abstract Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter);
        public abstract void UnregisterReceiver(BroadcastReceiver receiver);
        public abstract void SendBroadcast(Intent intent);
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionApplicationRestrictionsChanged = "android.intent.action.APPLICATION_RESTRICTIONS_CHANGED";

        public Intent(string action, Android.Net.Uri uri = null)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public string Action { get; }
        /// <summary>
        /// Component holds a Type here, not a ComponentName.
        /// </summary>
        public Type Component { get; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        /// <summary>
        /// Extras is never null here and writes to it reach the intent, whereas Android gives null
        /// before any extra is put, else a copy.
        /// </summary>
        public Bundle Extras { get; } = new Bundle();

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }
    }

    public class IntentFilter
    {
        readonly string action;

        public IntentFilter(string action)
        {
            this.action = action;
        }

        public bool HasAction(string action) => this.action == action;
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class RestrictionsManager
    {
        public Bundle ApplicationRestrictions { get; } = new Bundle();
    }
}
