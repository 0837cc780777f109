/*
 * Checks PdfHelper's layout on Syncfusion documents: a long table breaking onto a new page,
 * elements chained downward through each result's Bounds, and a field whose values don't fit
 * moving whole to the next page. To see what was drawn, the document is saved, reopened with
 * PdfSharpCore, and each page's content stream is searched for the header fill operator.
 */
using System.IO;
using System.Linq;
using System.Text;
using DalbeTro.Pages.Reporting.PediatricianReport;
using PdfSharpCore.Pdf.IO;
using Syncfusion.Pdf;
using Xunit;

namespace DalbeTro.Tests.Reporting
{
    /// <summary>The report layout as PdfHelper draws it: tables that flow over pages, elements chained below each other.</summary>
    public class PdfHelperTests
    {
        /// <summary>The fill of PdfHelper's table header cells (251, 228, 213), as the written page content sets it.</summary>
        internal const string HeaderFill = "0.984 0.894 0.835 rg";

        /// <summary>The drawing operators of each page of a saved PDF, read back with PdfSharpCore.</summary>
        internal static string[] PageContents(Stream pdf)
        {
            var document = PdfReader.Open(pdf, PdfDocumentOpenMode.ReadOnly);
            // Each page's content streams are merged into one and their unfiltered bytes are
            // decoded as ASCII, so operator text can be found with a plain substring search.
            return Enumerable.Range(0, document.PageCount)
                .Select(i => Encoding.ASCII.GetString(document.Pages[i].Contents.CreateSingleContent().Stream.UnfilteredValue))
                .ToArray();
        }

        /// <summary>
        /// Every test gets a fresh document set up by InitDoc before its single page is added and
        /// drawn on.
        /// </summary>
        private static (PdfDocument document, PdfHelper helper, PdfPage page) NewReport()
        {
            var document = new PdfDocument();
            var helper = new PdfHelper();
            helper.InitDoc(document, "Report");
            return (document, helper, document.Pages.Add());
        }

        [Fact]
        public void ALongTableGoesOnOnANewPageUnderItsHeaderAgain()
        {
            var (document, helper, page) = NewReport();
            // Seventy rows are more than one page holds, yet few enough that exactly one break is
            // expected.
            var rows = Enumerable.Range(1, 70).Select(i => new object[] { "Supplement " + i, i + " ml" }).ToList();

            var result = helper.DrawTable(page, 0, "Supplements", new[] { "Supplement", "Per Day" }, rows);

            Assert.Equal(2, document.PageCount);
            Assert.Same(document.Pages[1], result.Page);
            Assert.Same(document.Pages[1], document.LastPage());
            // On the continued page the table starts at the very top.
            Assert.Equal(0, result.Bounds.Y);
            var stream = new MemoryStream();
            document.Save(stream);
            // Save leaves the stream at its end; rewinding lets PdfReader read it from the start.
            stream.Position = 0;
            // Both pages carry the header fill, so the header row is drawn again after the break.
            Assert.All(PageContents(stream), content => Assert.Contains(HeaderFill, content));
        }

        [Fact]
        public void EachElementStartsBelowTheOneBefore()
        {
            var (document, helper, page) = NewReport();

            var title = helper.DrawTitle(page, "Pediatrician Notes", "Coverage: Dec 7 to Dec 13");
            // Each element starts at the previous result's Bounds.Bottom, and the helper adds a
            // 3-point gap below it.
            var age = helper.DrawFieldWithValue(page, 0, title.Bounds.Bottom, "Age", "6 weeks old");
            var table = helper.DrawTable(page, age.Bounds.Bottom, "Diapers", new[] { "Wet", "Dirty" }, new[] { new object[] { "4", "" } }.ToList(), useDashAsNone: true);
            var colors = helper.DrawFieldWithValues(page, 0, table.Bounds.Bottom, "Colors", new[] { "Yellow", "Green" }, table);
            // An empty value list draws nothing and returns the element passed in as its
            // predecessor.
            var consistency = helper.DrawFieldWithValues(page, colors.Bounds.Right + 30, table.Bounds.Bottom, "Consistency", new string[0], colors);

            Assert.Equal(title.Bounds.Bottom + 3, age.Bounds.Y);
            Assert.True(age.Bounds.X > 0);
            // The table's title sits between the field and the table.
            Assert.True(table.Bounds.Y > age.Bounds.Bottom + 16);
            Assert.True(table.Bounds.Height > 0);
            Assert.Equal(table.Bounds.Bottom + 3, colors.Bounds.Y);
            Assert.True(colors.Bounds.Height >= 2 * age.Bounds.Height);
            // Nothing to list: the chain goes on from the element before.
            Assert.Same(colors, consistency);
            Assert.Equal(1, document.PageCount);
        }

        [Fact]
        public void NotesThatDoNotFitUnderTheLastElementStartWholeOnTheNextPage()
        {
            var (document, helper, page) = NewReport();
            // Twenty points above the client area's bottom leaves too little room for four lines.
            var bottom = page.GetClientSize().Height - 20;

            var lines = new[] { "one", "two", "three", "four" };

            var notes = helper.DrawFieldWithValues(page, 0, bottom, "Notes", lines, null);

            // The same notes drawn at the top of another fresh report give the height they take
            // when not split.
            var whole = helper.DrawFieldWithValues(NewReport().page, 0, 0, "Notes", lines, null);
            Assert.Same(document.Pages[1], notes.Page);
            Assert.Equal(0, notes.Bounds.Y);
            // Equal heights show the notes were moved to the new page whole rather than split
            // across two pages.
            Assert.Equal(whole.Bounds.Height, notes.Bounds.Height);
        }
    }
}
