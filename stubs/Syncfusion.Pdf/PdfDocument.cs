// Stand-in for Syncfusion.Pdf's document model (Syncfusion's PDF library, not served here). Pages
// record what is drawn on them; Save lays every page out with the document's header and footer
// templates and writes a real PDF through PdfSharpCore.
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharpCore.Drawing;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf
{
    public static class PdfPageSize
    {
        public static readonly SizeF Letter = new SizeF(612, 792);
        internal static readonly SizeF A4 = new SizeF(595, 842);
    }

    public class PdfPageSettings
    {
        /// <summary>Size of pages added from now on; A4 unless set.</summary>
        public SizeF Size { get; set; } = PdfPageSize.A4;

        /// <summary>Blank border on every side of a page, in points.</summary>
        internal float Margins { get; set; } = 40;
    }

    public class PdfDocumentInformation
    {
        public DateTime CreationDate { get; set; } = DateTime.Now;
        public string Creator { get; set; }
        public string Title { get; set; }
    }

    /// <summary>Header (Top) and footer (Bottom) drawn on every page of the document.</summary>
    public class PdfDocumentTemplate
    {
        public PdfPageTemplateElement Top { get; set; }
        public PdfPageTemplateElement Bottom { get; set; }
    }

    public class PdfPageTemplateElement
    {
        public PdfPageTemplateElement(RectangleF bounds)
        {
            Bounds = bounds;
            Graphics = new PdfGraphics(bounds.Size);
        }

        internal RectangleF Bounds { get; }
        public PdfGraphics Graphics { get; }
    }

    public class PdfPage
    {
        internal PdfPage(PdfDocument document, SizeF size)
        {
            Document = document;
            Size = size;
            Graphics = new PdfGraphics(size);
        }

        internal PdfDocument Document { get; }

        internal SizeF Size { get; }

        /// <summary>Draws in the client area: inside the margins, between header and footer.</summary>
        internal PdfGraphics Graphics { get; }

        public SizeF GetClientSize()
        {
            var margins = Document.PageSettings.Margins;
            return new SizeF(Size.Width - 2 * margins,
                Size.Height - 2 * margins - TemplateHeight(Document.Template.Top) - TemplateHeight(Document.Template.Bottom));
        }

        /// <summary>The page after this one, added when this is the last.</summary>
        internal PdfPage NextPage()
        {
            var index = Document.Pages.IndexOf(this);
            return index + 1 < Document.Pages.Count ? Document.Pages[index + 1] : Document.Pages.Add();
        }

        internal static float TemplateHeight(PdfPageTemplateElement template) => template?.Bounds.Height ?? 0;
    }

    public class PdfPageCollection
    {
        private readonly PdfDocument _document;
        private readonly List<PdfPage> _pages = new List<PdfPage>();

        internal PdfPageCollection(PdfDocument document)
        {
            _document = document;
        }

        public int Count => _pages.Count;

        public PdfPage this[int index] => _pages[index];

        public PdfPage Add()
        {
            var page = new PdfPage(_document, _document.PageSettings.Size);
            _pages.Add(page);
            return page;
        }

        internal int IndexOf(PdfPage page) => _pages.IndexOf(page);

        internal IEnumerable<PdfPage> All => _pages;
    }

    public class PdfDocument : IDisposable
    {
        public PdfDocument()
        {
            Pages = new PdfPageCollection(this);
        }

        public PdfPageSettings PageSettings { get; } = new PdfPageSettings();
        public PdfDocumentInformation DocumentInformation { get; } = new PdfDocumentInformation();
        public PdfDocumentTemplate Template { get; } = new PdfDocumentTemplate();
        public PdfPageCollection Pages { get; }
        public int PageCount => Pages.Count;

        /// <summary>Writes the document as PDF to the stream, which stays open.</summary>
        public void Save(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            using (var pdf = new PdfSharpCore.Pdf.PdfDocument())
            {
                pdf.Info.Title = DocumentInformation.Title ?? string.Empty;
                pdf.Info.Creator = DocumentInformation.Creator ?? string.Empty;
                pdf.Info.CreationDate = DocumentInformation.CreationDate;

                var margins = PageSettings.Margins;
                var top = Template.Top;
                var bottom = Template.Bottom;
                foreach (var page in Pages.All)
                {
                    var pdfPage = pdf.AddPage();
                    pdfPage.Width = XUnit.FromPoint(page.Size.Width);
                    pdfPage.Height = XUnit.FromPoint(page.Size.Height);
                    using (var gfx = XGraphics.FromPdfPage(pdfPage))
                    {
                        top?.Graphics.Render(gfx, margins, margins);
                        page.Graphics.Render(gfx, margins, margins + PdfPage.TemplateHeight(top));
                        bottom?.Graphics.Render(gfx, margins, page.Size.Height - margins - PdfPage.TemplateHeight(bottom));
                    }
                }
                pdf.Save(stream, false);
            }
        }

        public void Close(bool completely)
        {
        }

        public void Dispose()
        {
            Close(true);
        }
    }
}
