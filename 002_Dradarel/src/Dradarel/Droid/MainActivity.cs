/*
 * Starts the Android app. It copies a managed-configuration URL into the Archive_URL setting and
 * locks devices that have a phone radio to portrait. It then registers the platform services in
 * the FreshMvvm container before Xamarin.Forms is initialised and the shared App is loaded. A
 * receiver for restriction changes is registered in OnCreate and unregistered in OnPause.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Xamarin.Forms.Platform.Android;
using Plugin.SecureStorage;
using Plugin.Settings;
using FreshMvvm;
using Dradarel.Droid.Services;
using WebAPIShare;
using Dradarel.Services;
using Android.Content;

namespace Dradarel.Droid
{
    /// <summary>
    /// Listing these changes makes Android hand rotation, UI mode and screen size changes to the
    /// running activity instead of recreating it, so OnCreate and its registrations do not run
    /// again on rotation.
    /// </summary>
    [Activity(Label = "Dradarel", Icon = "@drawable/icon", MainLauncher = true, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.UiMode | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Kept as a field so OnPause unregisters the same instance that OnCreate registered.
        /// </summary>
        RestrictionsChangedBroadcastReceiver receiver;

        protected override void OnCreate(Bundle bundle)
        {
            // Any failure while reading restrictions is swallowed, so startup goes on without the
            // managed URL.
            try
            {
                // The receiver is made before it is registered, so a changed restriction reaches it
                // while the app runs.
                receiver = new RestrictionsChangedBroadcastReceiver();
                this.RegisterReceiver(receiver, new IntentFilter(Intent.ActionApplicationRestrictionsChanged));
                RestrictionsManager restrictionManager = (RestrictionsManager)this.GetSystemService(Context.RestrictionsService);
                Bundle restrictions = restrictionManager.ApplicationRestrictions;
                // When the URL key is present, it overwrites Archive_URL on each launch.
                if (restrictions.ContainsKey("URL"))
                {
                    CrossSettings.Current.AddOrUpdateValue("Archive_URL", restrictions.GetString("URL"));
                }
            }
            catch
            { }

            FormsAppCompatActivity.TabLayoutResource = Dradarel.Droid.Resource.Layout.Tabbar;
            FormsAppCompatActivity.ToolbarResource = Dradarel.Droid.Resource.Layout.Toolbar;

            bool isTablet = false;
            // A device that reports no phone type counts as a tablet and keeps free rotation; the
            // flag is also passed to App at the end.
            if (((Android.Telephony.TelephonyManager)this.BaseContext.GetSystemService(Android.Content.Context.TelephonyService)).PhoneType == Android.Telephony.PhoneType.None)
            {
                isTablet = true;
            }

            if (!isTablet)
            {
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            }

            SecureStorageImplementation.StoragePassword = "STORAGE_PASSWORD_PLACEHOLDER";

            SetTheme(Dradarel.Droid.Resource.Style.MyTheme);

            base.OnCreate(bundle);

            AppState appstate = new AppState
            {
                AppVersion = Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0).VersionName
            };

            // AppState is registered as a ready instance, and the other services are registered by
            // type. All of them are in place before Forms.Init and LoadApplication, so pages can
            // resolve them.
            FreshIOC.Container.Register<IAppState>(appstate);
            FreshIOC.Container.Register<IWebAPI, WebAPI>();
            FreshIOC.Container.Register<IDocumentViewer, DocumentViewer>();
            FreshIOC.Container.Register<IFileManager, FileManager>();
            FreshIOC.Container.Register<IMobileEnvironment, MobileEnvironment>();
            FreshIOC.Container.Register<IAuthUIHelper, AuthUIHelper>();

            Xamarin.Forms.Forms.Init(this, bundle);

            LoadApplication(new App(isTablet));
        }

        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                this.UnregisterReceiver(receiver);
            }
            catch { }
        }

    }
}
