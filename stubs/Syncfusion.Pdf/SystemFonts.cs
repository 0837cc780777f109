// Part of the Syncfusion.Pdf stand-in: maps the PDF standard font families onto TrueType files
// found on this machine (PdfSharpCore embeds what it draws), measures text, and loads images.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using PdfSharpCore.Drawing;
using PdfSharpCore.Fonts;
using PdfSharpCore.Utils;
using SixLabors.ImageSharp.PixelFormats;

namespace Syncfusion.Pdf.Graphics
{
    internal static class SystemFonts
    {
        private static XGraphics _measure;

        static SystemFonts()
        {
            if (!(GlobalFontSettings.FontResolver is StandardFontResolver))
                GlobalFontSettings.FontResolver = new StandardFontResolver();
        }

        /// <summary>
        /// Widths come from the substituted TrueType face, not from the base-font metrics
        /// Syncfusion uses, so right- and centre-aligned text can sit at slightly different
        /// positions.
        /// </summary>
        internal static XGraphics Measure
            => _measure ?? (_measure = XGraphics.CreateMeasureContext(new XSize(10000, 10000), XGraphicsUnit.Point, XPageDirection.Downwards));

        internal static XFont Create(string family, float size, PdfFontStyle style)
        {
            var xStyle = XFontStyle.Regular;
            if ((style & PdfFontStyle.Bold) != 0) xStyle |= XFontStyle.Bold;
            if ((style & PdfFontStyle.Italic) != 0) xStyle |= XFontStyle.Italic;
            if ((style & PdfFontStyle.Underline) != 0) xStyle |= XFontStyle.Underline;
            if ((style & PdfFontStyle.Strikeout) != 0) xStyle |= XFontStyle.Strikeout;
            return new XFont(family, size, xStyle, new XPdfFontOptions(PdfSharpCore.Pdf.PdfFontEncoding.Unicode));
        }

        internal static XImage LoadImage(byte[] data)
        {
            if (ImageSource.ImageSourceImpl == null)
                ImageSource.ImageSourceImpl = new ImageSharpImageSource<Rgba32>();
            return XImage.FromStream(() => new MemoryStream(data));
        }

        /// <summary>
        /// Helvetica (and Symbol, ZapfDingbats) resolve to a sans-serif face, TimesRoman to a serif
        /// face, Courier to a monospaced face; a missing bold or italic face is simulated.
        /// </summary>
        private sealed class StandardFontResolver : IFontResolver
        {
            private static readonly Dictionary<string, string[][]> Candidates = new Dictionary<string, string[][]>
            {
                ["sans"] = new[]
                {
                    new[] { "DejaVuSans.ttf", "LiberationSans-Regular.ttf", "Arial.ttf", "FreeSans.ttf", "Helvetica.ttf" },
                    new[] { "DejaVuSans-Bold.ttf", "LiberationSans-Bold.ttf", "Arialbd.ttf", "Arial Bold.ttf", "FreeSansBold.ttf" },
                    new[] { "DejaVuSans-Oblique.ttf", "LiberationSans-Italic.ttf", "Ariali.ttf", "Arial Italic.ttf", "FreeSansOblique.ttf" },
                    new[] { "DejaVuSans-BoldOblique.ttf", "LiberationSans-BoldItalic.ttf", "Arialbi.ttf", "Arial Bold Italic.ttf", "FreeSansBoldOblique.ttf" },
                },
                ["serif"] = new[]
                {
                    new[] { "DejaVuSerif.ttf", "LiberationSerif-Regular.ttf", "Times.ttf", "Times New Roman.ttf", "FreeSerif.ttf" },
                    new[] { "DejaVuSerif-Bold.ttf", "LiberationSerif-Bold.ttf", "Timesbd.ttf", "Times New Roman Bold.ttf", "FreeSerifBold.ttf" },
                    new[] { "DejaVuSerif-Italic.ttf", "LiberationSerif-Italic.ttf", "Timesi.ttf", "Times New Roman Italic.ttf", "FreeSerifItalic.ttf" },
                    new[] { "DejaVuSerif-BoldItalic.ttf", "LiberationSerif-BoldItalic.ttf", "Timesbi.ttf", "Times New Roman Bold Italic.ttf", "FreeSerifBoldItalic.ttf" },
                },
                ["mono"] = new[]
                {
                    new[] { "DejaVuSansMono.ttf", "LiberationMono-Regular.ttf", "Cour.ttf", "Courier New.ttf", "FreeMono.ttf" },
                    new[] { "DejaVuSansMono-Bold.ttf", "LiberationMono-Bold.ttf", "Courbd.ttf", "Courier New Bold.ttf", "FreeMonoBold.ttf" },
                    new[] { "DejaVuSansMono-Oblique.ttf", "LiberationMono-Italic.ttf", "Couri.ttf", "Courier New Italic.ttf", "FreeMonoOblique.ttf" },
                    new[] { "DejaVuSansMono-BoldOblique.ttf", "LiberationMono-BoldItalic.ttf", "Courbi.ttf", "Courier New Bold Italic.ttf", "FreeMonoBoldOblique.ttf" },
                },
            };

            private static readonly Lazy<Dictionary<string, string>> Files = new Lazy<Dictionary<string, string>>(FindFontFiles);

            public string DefaultFontName => "Helvetica";

            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                var kind = familyName.StartsWith("Times", StringComparison.OrdinalIgnoreCase) ? "serif"
                    : familyName.StartsWith("Courier", StringComparison.OrdinalIgnoreCase) ? "mono" : "sans";
                var wanted = (isBold ? 1 : 0) + (isItalic ? 2 : 0);
                if (Find(kind, wanted) != null)
                    return new FontResolverInfo(kind + "|" + wanted);
                return new FontResolverInfo(kind + "|0", isBold, isItalic);
            }

            public byte[] GetFont(string faceName)
            {
                var parts = faceName.Split('|');
                // If no TrueType file exists in any searched folder, writing text throws here.
                // Syncfusion's standard fonts need no font files on the machine.
                var path = Find(parts[0], int.Parse(parts[1]))
                    ?? Files.Value.Values.OrderBy(p => p, StringComparer.Ordinal).FirstOrDefault()
                    ?? throw new InvalidOperationException("No TrueType font was found on this machine to write the PDF with.");
                return File.ReadAllBytes(path);
            }

            private static string Find(string kind, int variant)
            {
                foreach (var name in Candidates[kind][variant])
                    if (Files.Value.TryGetValue(name, out var path))
                        return path;
                return null;
            }

            private static Dictionary<string, string> FindFontFiles()
            {
                var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                var dirs = new[]
                {
                    "/usr/share/fonts", "/usr/local/share/fonts", Path.Combine(home, ".fonts"), Path.Combine(home, ".local/share/fonts"),
                    "/Library/Fonts", "/System/Library/Fonts", Environment.GetFolderPath(Environment.SpecialFolder.Fonts)
                };
                var files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var dir in dirs.Where(d => !string.IsNullOrEmpty(d) && Directory.Exists(d)))
                {
                    foreach (var file in Directory.EnumerateFiles(dir, "*.ttf", SearchOption.AllDirectories))
                    {
                        var name = Path.GetFileName(file);
                        if (!files.ContainsKey(name))
                            files[name] = file;
                    }
                }
                return files;
            }
        }
    }
}
