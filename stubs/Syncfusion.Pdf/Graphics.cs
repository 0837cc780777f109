// Stand-in for Syncfusion.Pdf.Graphics (Syncfusion's PDF library, not served here): colours, brushes,
// pens, standard fonts, string formats, images and the graphics surface the report code draws on.
// A PdfGraphics records each drawing; the document replays the records onto PdfSharpCore pages on Save.
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharpCore.Drawing;
using Syncfusion.Drawing;

namespace Syncfusion.Pdf.Graphics
{
    public struct PdfColor
    {
        public PdfColor(byte red, byte green, byte blue)
        {
            A = 255;
            R = red;
            G = green;
            B = blue;
        }

        public byte A { get; private set; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public static implicit operator PdfColor(Color color) => new PdfColor(color.R, color.G, color.B) { A = color.A };

        internal XColor ToXColor() => XColor.FromArgb(A, R, G, B);
    }

    public abstract class PdfBrush
    {
        internal abstract XBrush ToXBrush();
    }

    public class PdfSolidBrush : PdfBrush
    {
        public PdfSolidBrush(PdfColor color)
        {
            Color = color;
        }

        public PdfColor Color { get; set; }

        internal override XBrush ToXBrush() => new XSolidBrush(Color.ToXColor());
    }

    public static class PdfBrushes
    {
        public static PdfBrush Black => new PdfSolidBrush(Syncfusion.Drawing.Color.Black);
        public static PdfBrush White => new PdfSolidBrush(Syncfusion.Drawing.Color.White);
        public static PdfBrush DimGray => new PdfSolidBrush(Syncfusion.Drawing.Color.DimGray);
        public static PdfBrush RoyalBlue => new PdfSolidBrush(Syncfusion.Drawing.Color.RoyalBlue);
    }

    public class PdfPen
    {
        public PdfPen(PdfColor color)
        {
            Color = color;
        }

        public PdfColor Color { get; set; }
        public float Width { get; set; } = 1;

        internal XPen ToXPen() => new XPen(Color.ToXColor(), Width);
    }

    public enum PdfFontFamily
    {
        Helvetica,
        Courier,
        TimesRoman,
        /// <summary>
        /// In this stub, Symbol and ZapfDingbats draw with an ordinary sans-serif face, so their
        /// characters come out as plain letters. The standard PDF Symbol and ZapfDingbats fonts
        /// would show their own symbol glyphs instead.
        /// </summary>
        Symbol,
        ZapfDingbats
    }

    [Flags]
    public enum PdfFontStyle
    {
        Regular = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        Strikeout = 8
    }

    public abstract class PdfFont
    {
        private XFont _font;

        protected PdfFont(float size, PdfFontStyle style)
        {
            Size = size;
            Style = style;
        }

        public float Size { get; }
        public PdfFontStyle Style { get; }

        internal abstract string FamilyName { get; }

        internal XFont XFont => _font ?? (_font = SystemFonts.Create(FamilyName, Size, Style));

        /// <summary>Distance from one line's top to the next line's top.</summary>
        internal float LineHeight => (float)XFont.GetHeight();

        internal float MeasureWidth(string text) => string.IsNullOrEmpty(text) ? 0 : (float)SystemFonts.Measure.MeasureString(text, XFont).Width;
    }

    /// <summary>
    /// Here the family becomes a TrueType face found on this machine and is embedded in the file.
    /// In Syncfusion, standard fonts are the PDF base fonts and are written without embedding, so
    /// glyph shapes and widths can differ from the real library's output.
    /// </summary>
    public class PdfStandardFont : PdfFont
    {
        public PdfStandardFont(PdfFontFamily fontFamily, float size) : this(fontFamily, size, PdfFontStyle.Regular)
        {
        }

        public PdfStandardFont(PdfFontFamily fontFamily, float size, PdfFontStyle style) : base(size, style)
        {
            FontFamily = fontFamily;
        }

        public PdfFontFamily FontFamily { get; }

        internal override string FamilyName => FontFamily.ToString();
    }

    public enum PdfTextAlignment
    {
        Left,
        Center,
        Right,
        Justify
    }

    public enum PdfVerticalAlignment
    {
        Top,
        Middle,
        Bottom
    }

    public enum PdfWordWrapType
    {
        None,
        Word,
        Character
    }

    public class PdfStringFormat
    {
        public PdfStringFormat()
        {
        }

        public PdfStringFormat(PdfTextAlignment alignment, PdfVerticalAlignment lineAlignment)
        {
            Alignment = alignment;
            LineAlignment = lineAlignment;
        }

        public PdfTextAlignment Alignment { get; set; } = PdfTextAlignment.Left;
        public PdfVerticalAlignment LineAlignment { get; set; } = PdfVerticalAlignment.Top;
        public PdfWordWrapType WordWrap { get; set; } = PdfWordWrapType.Word;
    }

    public abstract class PdfImage
    {
        private XImage _image;
        private object _owner;

        internal abstract byte[] Data { get; }

        // One image object per written document, so a logo on every page is stored once.
        internal XImage ForDocument(object document)
        {
            if (_owner != document)
            {
                _image = SystemFonts.LoadImage(Data);
                _owner = document;
            }
            return _image;
        }
    }

    public class PdfBitmap : PdfImage
    {
        private readonly byte[] _data;

        public PdfBitmap(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                _data = copy.ToArray();
            }
        }

        internal override byte[] Data => _data;
    }

    public enum PdfLayoutBreakType
    {
        /// <summary>What does not fit on the page continues on the next.</summary>
        FitPage,
        /// <summary>An element that does not fit on the rest of the page moves whole to the next.</summary>
        FitElement,
        FitColumnsToPage
    }

    public class PdfLayoutFormat
    {
        public PdfLayoutBreakType Break { get; set; } = PdfLayoutBreakType.FitPage;
    }

    /// <summary>Where an element ended: the page it last drew on and its bounds there.</summary>
    public class PdfLayoutResult
    {
        internal PdfLayoutResult(PdfPage page, RectangleF bounds)
        {
            Page = page;
            Bounds = bounds;
        }

        public PdfPage Page { get; }
        public RectangleF Bounds { get; }
    }

    public class PdfGraphics
    {
        private readonly List<Action<XGraphics, double, double>> _drawings = new List<Action<XGraphics, double, double>>();

        internal PdfGraphics(SizeF size)
        {
            Size = size;
        }

        internal SizeF Size { get; }

        /// <summary>Draws the text with its top-left corner at (x, y); line breaks start new lines.</summary>
        public void DrawString(string text, PdfFont font, PdfBrush brush, float x, float y)
        {
            DrawLines(TextLayout.SplitLines(text), font, brush, x, y, 0, PdfTextAlignment.Left);
        }

        public void DrawImage(PdfImage image, PointF point, SizeF size)
        {
            if (image == null)
                throw new ArgumentNullException(nameof(image));
            _drawings.Add((gfx, ox, oy) =>
                gfx.DrawImage(image.ForDocument(gfx.PdfPage.Owner), ox + point.X, oy + point.Y, size.Width, size.Height));
        }

        /// <summary>Lines stacked from y; each aligned within [x, x + width].</summary>
        internal void DrawLines(IList<string> lines, PdfFont font, PdfBrush brush, float x, float y, float width, PdfTextAlignment alignment)
        {
            var lineHeight = font.LineHeight;
            for (var i = 0; i < lines.Count; i++)
            {
                var line = lines[i];
                if (line.Length == 0)
                    continue;
                var lineX = x + TextLayout.AlignOffset(font.MeasureWidth(line), width, alignment);
                var lineY = y + i * lineHeight;
                _drawings.Add((gfx, ox, oy) =>
                    gfx.DrawString(line, font.XFont, brush.ToXBrush(), ox + lineX, oy + lineY, XStringFormats.TopLeft));
            }
        }

        internal void DrawRectangle(PdfPen pen, PdfBrush brush, RectangleF rect)
        {
            _drawings.Add((gfx, ox, oy) =>
            {
                var xRect = new XRect(ox + rect.X, oy + rect.Y, rect.Width, rect.Height);
                if (brush != null)
                    gfx.DrawRectangle(brush.ToXBrush(), xRect);
                if (pen != null)
                    gfx.DrawRectangle(pen.ToXPen(), xRect);
            });
        }

        internal void Render(XGraphics gfx, double originX, double originY)
        {
            foreach (var drawing in _drawings)
                drawing(gfx, originX, originY);
        }
    }
}
