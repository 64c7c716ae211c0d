// Stand-in for Mono.Android's TextView and the view, paint and unit types that label effects use on it.
namespace Android.Views
{
    public class View
    {
        int left;
        int right;

        public int Width => right - left;

        public void Layout(int l, int t, int r, int b)
        {
            left = l;
            right = r;
        }
    }

    public abstract class ViewGroup : View
    {
    }
}

namespace Android.Graphics
{
    [System.Flags]
    public enum PaintFlags
    {
        UnderlineText = 8
    }

    public class Paint
    {
        public PaintFlags Flags { get; set; }

        public float TextSize { get; set; }

        // The Device's screen font is monospaced: each character is half the text size wide.
        public float MeasureText(string text)
        {
            return text.Length * TextSize / 2;
        }
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0
    }
}

namespace Android.Widget
{
    // The Device's screen has a density of 1, so pixels and scaled pixels are the same.
    public class TextView : Android.Views.View
    {
        public string Text { get; set; } = string.Empty;

        public Android.Graphics.Paint Paint { get; } = new Android.Graphics.Paint { TextSize = 14 };

        public Android.Graphics.PaintFlags PaintFlags
        {
            get => Paint.Flags;
            set => Paint.Flags = value;
        }

        public float TextSize => Paint.TextSize;

        public void SetTextSize(Android.Util.ComplexUnitType unit, float size)
        {
            Paint.TextSize = size;
        }
    }
}
