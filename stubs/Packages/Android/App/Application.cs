// Stand-in for Mono.Android's Android.App.Application (the app's context) and its process: the OS state the Device sets up for each launch.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.App
{
    public class Application : Context
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        readonly Resources resources = new Resources();
        readonly Dictionary<string, object> services = new Dictionary<string, object>();
        readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> receivers = new List<(BroadcastReceiver, IntentFilter)>();
        readonly PackageManager packageManager;
        readonly string packageName;

        public static Context Context { get; set; }

        // The activity manager of the OS: it shows what a started intent opens.
        public Action<Intent> ActivityStarter { get; set; }

        public Application()
        {
            var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml")).Root;
            packageName = (string)manifest.Attribute("package");
            packageManager = new PackageManager(packageName, (string)manifest.Attribute(AndroidNs + "versionName"));
        }

        public override Resources Resources => resources;
        public override PackageManager PackageManager => packageManager;
        public override string PackageName => packageName;

        public void AddSystemService(string name, object service)
        {
            services[name] = service;
        }

        public override object GetSystemService(string name)
        {
            return services.TryGetValue(name, out var service) ? service : null;
        }

        public override void StartActivity(Intent intent)
        {
            ActivityStarter(intent);
        }

        /// <summary>
        /// Returns null even where Android would hand back a sticky broadcast matching the filter,
        /// and a null receiver registers nothing.
        /// </summary>
        public override Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            if (receiver != null)
            {
                receivers.Add((receiver, filter));
            }
            return null;
        }

        public override void UnregisterReceiver(BroadcastReceiver receiver)
        {
            if (receivers.RemoveAll(r => r.Receiver == receiver) == 0)
            {
                throw new ArgumentException("Receiver not registered: " + receiver);
            }
        }

        /// <summary>
        /// Delivers at once inside this call, where Android's SendBroadcast returns first and runs
        /// receivers later on the main thread.
        /// </summary>
        public override void SendBroadcast(Intent intent)
        {
            foreach (var (receiver, filter) in receivers.ToArray())
            {
                if (filter.HasAction(intent.Action))
                {
                    receiver.OnReceive(this, intent);
                }
            }
        }
    }
}
