// Stand-in for Mono.Android's Activity and ActivityAttribute: a screen of the app; the Device (the OS) drives its lifecycle through the Perform* calls.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Context
    {
        public Context BaseContext => Application.Context;
        public ScreenOrientation RequestedOrientation { get; set; }
        public int ThemeResId { get; private set; }
        public bool IsFinishing { get; private set; }

        public override Resources Resources => BaseContext.Resources;
        public override PackageManager PackageManager => BaseContext.PackageManager;
        public override string PackageName => BaseContext.PackageName;
        public override object GetSystemService(string name) => BaseContext.GetSystemService(name);
        public override void StartActivity(Intent intent) => BaseContext.StartActivity(intent);
        public override Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => BaseContext.RegisterReceiver(receiver, filter);
        public override void UnregisterReceiver(BroadcastReceiver receiver) => BaseContext.UnregisterReceiver(receiver);
        public override void SendBroadcast(Intent intent) => BaseContext.SendBroadcast(intent);

        /// <summary>
        /// Only records the id, where Android also applies the theme to the activity.
        /// </summary>
        public void SetTheme(int resId)
        {
            ThemeResId = resId;
        }

        /// <summary>
        /// Only sets the flag, where Android then pauses, stops and destroys the activity itself;
        /// here PerformPause must follow.
        /// </summary>
        public void Finish()
        {
            IsFinishing = true;
        }

        /// <summary>
        /// Overrides that skip base pass here, where Android throws SuperNotCalledException for
        /// them.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public void PerformLaunch()
        {
            OnCreate(null);
            OnStart();
            OnResume();
        }

        public void PerformPause()
        {
            OnPause();
            OnStop();
            if (IsFinishing)
            {
                OnDestroy();
            }
        }

        public void PerformResume()
        {
            OnRestart();
            OnStart();
            OnResume();
        }
    }
}
