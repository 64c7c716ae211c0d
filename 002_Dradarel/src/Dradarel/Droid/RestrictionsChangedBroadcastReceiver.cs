using Android.Content;
using Android.OS;
using Plugin.Settings;

namespace Dradarel.Droid
{
    /// <summary>
    /// Receives the restrictions-changed broadcast and stores a managed URL restriction as the
    /// archive URL, as MainActivity.OnCreate does at launch.
    /// </summary>
    public class RestrictionsChangedBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            RestrictionsManager restrictionManager = (RestrictionsManager)context.GetSystemService(Context.RestrictionsService);
            Bundle restrictions = restrictionManager.ApplicationRestrictions;
            if (restrictions.ContainsKey("URL"))
            {
                CrossSettings.Current.AddOrUpdateValue("Archive_URL", restrictions.GetString("URL"));
            }
        }
    }
}
