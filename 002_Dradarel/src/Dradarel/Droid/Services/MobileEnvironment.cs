/*
 * Maps Android's night-mode setting to the app's Theme and registers the class with the
 * Xamarin.Forms dependency service.
 */
using System;
using System.Threading.Tasks;
using Dradarel.Services;
using Android.Content.Res;
using System.Runtime.CompilerServices;
using Dradarel.Models;
using Android.OS;

[assembly: Xamarin.Forms.Dependency(typeof(Dradarel.Droid.Services.MobileEnvironment))]
namespace Dradarel.Droid.Services
{
    public class MobileEnvironment : IMobileEnvironment
    {
        public async Task<Theme> GetOperatingSystemTheme()
        {
            Theme theme = Theme.Light;

            try 
            {
                // The night flag comes from the configuration of the current activity's app
                // context. An SDK level below 8 or a missing flag gives Light.
                if ((int)Build.VERSION.SdkInt >= 8 && Plugin.CurrentActivity.CrossCurrentActivity.Current.AppContext.Resources.Configuration.UiMode.HasFlag(UiMode.NightYes))
                    theme = Theme.Dark;
                else
                    theme = Theme.Light;
            }
            catch
            {
                // Any exception while reading the configuration falls back to Light instead of
                // reaching the caller.
                theme = Theme.Light;
            }

            return theme;
        }
    }
}
