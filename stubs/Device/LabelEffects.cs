// Stand-in for Xamarin.Forms' Android label renderer, as far as effects go: the label's TextView, its effects attached to it.
using System.Globalization;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace PhoneDevice
{
    public static class LabelEffects
    {
        // Android's default text size; a screen line holds lineWidth characters of it.
        const float DefaultTextSize = 14;

        public static string Text(Label label, string text, int lineWidth)
        {
            var textView = new TextView { Text = text };
            textView.SetTextSize(ComplexUnitType.Px, (float)label.FontSize);
            // A label given a width of its own (a toolbar slot) gets that width; others fill their line.
            int width = label.WidthRequest > 0 ? (int)label.WidthRequest : (int)new Paint { TextSize = DefaultTextSize }.MeasureText(new string(' ', lineWidth));
            textView.Layout(0, 0, width, 1);
            label.EffectControlProvider = new Renderer(textView);

            string shown = textView.PaintFlags.HasFlag(PaintFlags.UnderlineText) ? "_" + text + "_" : text;
            if (textView.TextSize < label.FontSize)
            {
                shown += " [size " + textView.TextSize.ToString("0.#", CultureInfo.InvariantCulture) + "]";
            }
            return shown;
        }

        class Renderer : IEffectControlProvider
        {
            readonly TextView control;

            public Renderer(TextView control)
            {
                this.control = control;
            }

            public void RegisterEffect(Effect effect)
            {
                (effect as PlatformEffect)?.SetControl(control);
            }
        }
    }
}
