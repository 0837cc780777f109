// Stand-in for Android.Graphics and Android.Graphics.Drawables of Mono.Android: colours, paints, rectangles,
// typefaces, bitmaps and drawables as plain values. The stand-in host has no screen: a Canvas draws nothing.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Android.Graphics
{
    /// <summary>An ARGB colour; converts to and from the packed int Android passes around.</summary>
    public struct Color
    {
        readonly int _argb;
        public Color(int argb) { _argb = argb; }
        public Color(byte r, byte g, byte b, byte a) { _argb = (a << 24) | (r << 16) | (g << 8) | b; }

        public byte A => (byte)((_argb >> 24) & 0xff);
        public byte R => (byte)((_argb >> 16) & 0xff);
        public byte G => (byte)((_argb >> 8) & 0xff);
        public byte B => (byte)(_argb & 0xff);
        public int ToArgb() => _argb;

        public static Color Transparent => new Color(0);
        public static Color Gray => new Color(unchecked((int)0xff808080));
        public static Color LightGray => new Color(unchecked((int)0xffd3d3d3));
        public static Color Red => new Color(unchecked((int)0xffff0000));
        public static Color LawnGreen => new Color(unchecked((int)0xff7cfc00));

        public static implicit operator int(Color color) => color._argb;
        public static implicit operator Color(int argb) => new Color(argb);
        public override string ToString() => $"#{(uint)_argb:X8}";
    }

    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(byte[] data) { Data = data; }
        /// <summary>The encoded image the bitmap was decoded from.</summary>
        public byte[] Data { get; }
    }

    public static class BitmapFactory
    {
        /// <summary>Reads the image; a null or empty stream gives null, as an undecodable one does.</summary>
        public static async Task<Bitmap> DecodeStreamAsync(Stream stream)
        {
            if (stream == null) return null;
            using (var copy = new MemoryStream())
            {
                await stream.CopyToAsync(copy).ConfigureAwait(false);
                // Any non-empty stream yields a Bitmap that holds the raw bytes, even when they
                // are no image, whereas Android's BitmapFactory returns null for data it cannot
                // decode.
                return copy.Length == 0 ? null : new Bitmap(copy.ToArray());
            }
        }
    }

    /// <summary>The stand-in host has no screen: drawing calls are accepted and draw nothing.</summary>
    public class Canvas : Java.Lang.Object
    {
        public void DrawRect(float left, float top, float right, float bottom, Paint paint) { }
        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) { }
    }

    public class Paint : Java.Lang.Object
    {
        public Paint() { }
        public bool AntiAlias { get; set; }
        public Color Color { get; set; }
        public float StrokeWidth { get; set; }
        public Style CurrentStyle { get; private set; } = Style.Fill;
        public void SetStyle(Style style) => CurrentStyle = style;

        public enum Style
        {
            Fill = 0,
            Stroke = 1,
            FillAndStroke = 2,
        }
    }

    public class Rect : Java.Lang.Object
    {
        public Rect() { }
        public Rect(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
        public void Inset(int dx, int dy) { Left += dx; Top += dy; Right -= dx; Bottom -= dy; }
    }

    public class RectF : Java.Lang.Object
    {
        public RectF(Rect r) : this(r.Left, r.Top, r.Right, r.Bottom) { }
        public RectF(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public float Left;
        public float Top;
        public float Right;
        public float Bottom;
    }

    public class Outline : Java.Lang.Object
    {
        public Rect Rect { get; private set; }
        public float Radius { get; private set; }
        public void SetRoundRect(int left, int top, int right, int bottom, float radius)
        {
            Rect = new Rect(left, top, right, bottom);
            Radius = radius;
        }
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
    }

    /// <summary>A font by name; no font file is needed on the stand-in host.</summary>
    public class Typeface : Java.Lang.Object
    {
        internal Typeface(string name) { Name = name; }
        public string Name { get; }
        /// <summary>
        /// The asset manager is ignored and any path yields a typeface here; Android throws when
        /// the font asset cannot be found.
        /// </summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) => new Typeface(path);
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode
        {
            SrcAtop = 9,
        }
    }

    public class ColorFilter : Java.Lang.Object
    {
    }

    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode) { Color = color; Mode = mode; }
        public Color Color { get; }
        public PorterDuff.Mode Mode { get; }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public int Alpha { get; set; } = 255;
        public ColorFilter ColorFilter { get; private set; }
        public int? Tint { get; private set; }

        public Drawable Mutate() => this;
        public void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);
        public void SetTint(int tintColor) => Tint = tintColor;
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; }
    }

    public class BitmapDrawable : Drawable
    {
        /// <summary>
        /// The resources argument is ignored here; Android uses it to set the drawable's target
        /// density.
        /// </summary>
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; }
    }

    public class DrawableWrapper : Drawable
    {
        public DrawableWrapper(Drawable drawable) { Drawable = drawable; }
        public Drawable Drawable { get; set; }
    }

    public class InsetDrawable : DrawableWrapper
    {
        public InsetDrawable(Drawable drawable, int inset) : base(drawable) { Inset = inset; }
        public int Inset { get; }
    }

    public class GradientDrawable : Drawable
    {
        public GradientDrawable(Orientation orientation, int[] colors) { GradientOrientation = orientation; Colors = colors; }
        public Orientation GradientOrientation { get; }
        public int[] Colors { get; }

        public enum Orientation
        {
            TopBottom = 0,
        }
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public class RoundRectShape : Java.Lang.Object
    {
    }
}
