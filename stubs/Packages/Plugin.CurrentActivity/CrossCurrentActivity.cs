// Stand-in for Plugin.CurrentActivity: CrossCurrentActivity.Current.AppContext, the application's context.
using Android.Content;

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        public Context AppContext => Android.App.Application.Context;
    }
}
