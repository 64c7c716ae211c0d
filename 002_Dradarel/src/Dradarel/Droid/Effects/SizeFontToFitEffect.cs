/*
 * An Android effect that shrinks a TextView's text in half-pixel steps, once when it is attached.
 * It stops when the measured text fits the view's width or the size reaches 6 pixels. Detaching
 * restores nothing.
 */
using Android.Util;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportEffect(typeof(Dradarel.Droid.Effects.SizeFontToFitEffect), "SizeFontToFitEffect")]
namespace Dradarel.Droid.Effects
{
    /// <summary>
    /// Lowers a label's text size until its text fits the width of its view.
    /// </summary>
    public class SizeFontToFitEffect : PlatformEffect
    {
        const float MinimumTextSize = 6;

        protected override void OnAttached()
        {
            if (Control is TextView textView)
            {
                // TextSize is in pixels, which is why the size is set back with the Px unit.
                float size = textView.TextSize;
                // Before layout, Width is 0, so any nonempty text then shrinks all the way to the
                // minimum.
                while (size > MinimumTextSize && textView.Paint.MeasureText(textView.Text) > textView.Width)
                {
                    size -= 0.5f;
                    textView.SetTextSize(ComplexUnitType.Px, size);
                }
            }
        }

        protected override void OnDetached()
        {
        }
    }
}
