/*
 * An Android effect that sets the underline paint flag on a TextView when attached and clears it
 * when detached. The group name is an assembly attribute, so it applies to every effect exported
 * here; shared code finds this one as "JalnoVik.UnderlineEffect".
 */
using Android.Graphics;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("JalnoVik")]
[assembly: ExportEffect(typeof(Dradarel.Droid.Effects.UnderlineEffect), "UnderlineEffect")]
namespace Dradarel.Droid.Effects
{
    /// <summary>
    /// Underlines a label's text, so it reads as a link.
    /// </summary>
    public class UnderlineEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            if (Control is TextView textView)
            {
                // OR-ing the flag in keeps the other paint flags that are already set.
                textView.PaintFlags |= PaintFlags.UnderlineText;
            }
        }

        protected override void OnDetached()
        {
            if (Control is TextView textView)
            {
                textView.PaintFlags &= ~PaintFlags.UnderlineText;
            }
        }
    }
}
