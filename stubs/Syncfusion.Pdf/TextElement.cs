// Stand-in for Syncfusion.Pdf's PdfTextElement (Syncfusion's PDF library, not served here): text that
// wraps to a width, flows onto following pages when the page runs out, and reports the bounds it took
// so the next element can be placed below or beside it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Syncfusion.Drawing;

namespace Syncfusion.Pdf.Graphics
{
    public class PdfTextElement
    {
        public PdfTextElement(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
        public PdfFont Font { get; set; }
        public PdfBrush Brush { get; set; }
        public PdfStringFormat StringFormat { get; set; }

        private PdfFont UsedFont => Font ?? (Font = new PdfStandardFont(PdfFontFamily.Helvetica, 8));
        private PdfBrush UsedBrush => Brush ?? PdfBrushes.Black;
        private PdfStringFormat UsedFormat => StringFormat ?? new PdfStringFormat();

        /// <summary>
        /// Draws at a point: the alignments place the text around (x, y), so centred text is
        /// centred on x and middle-aligned text on y. Only line breaks start new lines.
        /// </summary>
        public void Draw(PdfGraphics graphics, float x, float y)
        {
            var font = UsedFont;
            var format = UsedFormat;
            var lines = TextLayout.SplitLines(Text);
            var height = lines.Count * font.LineHeight;
            var top = format.LineAlignment == PdfVerticalAlignment.Middle ? y - height / 2
                : format.LineAlignment == PdfVerticalAlignment.Bottom ? y - height : y;
            graphics.DrawLines(lines, font, UsedBrush, x, top, 0, format.Alignment);
        }

        /// <summary>Draws from (x, y) across the rest of the page width, flowing onto following pages.</summary>
        public PdfLayoutResult Draw(PdfPage page, float x, float y)
        {
            return Draw(page, new PointF(x, y), page.GetClientSize().Width - x, new PdfLayoutFormat());
        }

        /// <summary>Draws inside the rectangle, aligned within it; a zero width takes the rest of the page.</summary>
        public PdfLayoutResult Draw(PdfPage page, RectangleF layoutRectangle)
        {
            var font = UsedFont;
            var format = UsedFormat;
            var width = layoutRectangle.Width > 0 ? layoutRectangle.Width : page.GetClientSize().Width - layoutRectangle.X;
            var lines = TextLayout.Wrap(Text, font, width, format.WordWrap);
            var height = lines.Count * font.LineHeight;
            var top = layoutRectangle.Y;
            if (layoutRectangle.Height > 0 && format.LineAlignment == PdfVerticalAlignment.Middle)
                top += (layoutRectangle.Height - height) / 2;
            else if (layoutRectangle.Height > 0 && format.LineAlignment == PdfVerticalAlignment.Bottom)
                top += layoutRectangle.Height - height;
            page.Graphics.DrawLines(lines, font, UsedBrush, layoutRectangle.X, top, width, format.Alignment);
            return new PdfLayoutResult(page, Bounds(lines, font, layoutRectangle.X, top, width, format.Alignment));
        }

        /// <summary>
        /// Draws from the location, wrapping at the width. Lines that do not fit on the page go on
        /// the next; with FitElement text that does not fit whole starts on the next page instead.
        /// </summary>
        public PdfLayoutResult Draw(PdfPage page, PointF location, float width, PdfLayoutFormat format)
        {
            var font = UsedFont;
            var stringFormat = UsedFormat;
            var lineHeight = font.LineHeight;
            var lines = TextLayout.Wrap(Text, font, width, stringFormat.WordWrap);
            var y = location.Y;

            if ((format?.Break ?? PdfLayoutBreakType.FitPage) == PdfLayoutBreakType.FitElement
                && y > 0 && y + lines.Count * lineHeight > page.GetClientSize().Height)
            {
                page = page.NextPage();
                y = 0;
            }

            var first = 0;
            while (true)
            {
                var fit = (int)Math.Floor((page.GetClientSize().Height - y) / lineHeight + 0.001f);
                if (fit <= 0 && y > 0)
                {
                    page = page.NextPage();
                    y = 0;
                    continue;
                }
                var count = Math.Min(Math.Max(fit, 1), lines.Count - first);
                var part = lines.GetRange(first, count);
                page.Graphics.DrawLines(part, font, UsedBrush, location.X, y, width, stringFormat.Alignment);
                first += count;
                if (first >= lines.Count)
                    return new PdfLayoutResult(page, Bounds(part, font, location.X, y, width, stringFormat.Alignment));
                page = page.NextPage();
                y = 0;
            }
        }

        private static RectangleF Bounds(IList<string> lines, PdfFont font, float x, float top, float width, PdfTextAlignment alignment)
        {
            var left = float.MaxValue;
            var right = float.MinValue;
            foreach (var line in lines)
            {
                var lineWidth = font.MeasureWidth(line);
                var offset = TextLayout.AlignOffset(lineWidth, width, alignment);
                left = Math.Min(left, x + offset);
                right = Math.Max(right, x + offset + lineWidth);
            }
            return new RectangleF(left, top, right - left, lines.Count * font.LineHeight);
        }
    }

    internal static class TextLayout
    {
        internal static List<string> SplitLines(string text)
        {
            return Regex.Split(text ?? string.Empty, "\r\n|\r|\n").ToList();
        }

        /// <summary>Breaks the text into lines no wider than the width (a word wider than it is broken by characters).</summary>
        internal static List<string> Wrap(string text, PdfFont font, float width, PdfWordWrapType wrap)
        {
            var lines = new List<string>();
            foreach (var paragraph in SplitLines(text))
            {
                if (wrap == PdfWordWrapType.None || width <= 0 || font.MeasureWidth(paragraph) <= width)
                {
                    lines.Add(paragraph);
                    continue;
                }

                var line = string.Empty;
                var tokens = wrap == PdfWordWrapType.Character
                    ? paragraph.Select(c => c.ToString())
                    : Regex.Split(paragraph, "(?<= )");
                foreach (var token in tokens)
                {
                    if (font.MeasureWidth((line + token).TrimEnd()) <= width)
                    {
                        line += token;
                        continue;
                    }
                    if (line.Length > 0)
                        lines.Add(line.TrimEnd());
                    line = token;
                    // A single word wider than the line is broken by characters.
                    while (font.MeasureWidth(line.TrimEnd()) > width && line.Length > 1)
                    {
                        var cut = line.Length - 1;
                        while (cut > 1 && font.MeasureWidth(line.Substring(0, cut)) > width)
                            cut--;
                        lines.Add(line.Substring(0, cut));
                        line = line.Substring(cut);
                    }
                }
                lines.Add(line.TrimEnd());
            }
            return lines;
        }

        /// <summary>
        /// Offset of a line from x: within the width when there is one, else around the point x.
        /// </summary>
        internal static float AlignOffset(float lineWidth, float width, PdfTextAlignment alignment)
        {
            switch (alignment)
            {
                case PdfTextAlignment.Center:
                    return width > 0 ? (width - lineWidth) / 2 : -lineWidth / 2;
                case PdfTextAlignment.Right:
                    return width > 0 ? width - lineWidth : -lineWidth;
                default:
                    return 0;
            }
        }
    }
}
