/*
 * Returns the document's final page by indexing Pages at PageCount minus one, which is index -1
 * for a document without pages.
 */
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Tables;

using FenraVel.Resx.Reporting.Documents;

namespace DalbeTro.Pages.Reporting.PediatricianReport
{
    public static class PdfExtensions
    {
        public static PdfPage LastPage(this PdfDocument document)
        {
            return document.Pages[document.PageCount - 1];
        }
    }
}
