// Stand-in for Xamarin.Forms' Android PlatformEffect: an effect on a renderer's view group (Container) and native view (Control).
namespace Xamarin.Forms.Platform.Android
{
    public abstract class PlatformEffect : PlatformEffect<global::Android.Views.ViewGroup, global::Android.Views.View>
    {
    }
}
