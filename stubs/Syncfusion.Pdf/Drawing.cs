// Stand-in for Syncfusion.Drawing (part of Syncfusion's PDF library, not served here): the colour,
// point, size and rectangle values the report code passes to the PDF writer.
namespace Syncfusion.Drawing
{
    public struct Color
    {
        public Color(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public static Color FromArgb(int red, int green, int blue) => FromArgb(255, red, green, blue);

        public static Color FromArgb(int alpha, int red, int green, int blue)
            => new Color((byte)alpha, (byte)red, (byte)green, (byte)blue);

        public static Color Black => FromArgb(0, 0, 0);
        public static Color White => FromArgb(255, 255, 255);
        public static Color DimGray => FromArgb(105, 105, 105);
        public static Color RoyalBlue => FromArgb(65, 105, 225);
    }

    public struct PointF
    {
        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }
        public float Y { get; set; }
    }

    public struct SizeF
    {
        public SizeF(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; set; }
        public float Height { get; set; }
    }

    public struct RectangleF
    {
        public RectangleF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }

        public float Left => X;
        public float Top => Y;
        public float Right => X + Width;
        public float Bottom => Y + Height;
        public PointF Location => new PointF(X, Y);
        public SizeF Size => new SizeF(Width, Height);
    }
}
