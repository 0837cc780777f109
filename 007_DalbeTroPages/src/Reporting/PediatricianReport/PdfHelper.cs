/*
 * Lays out report PDFs on Letter-size pages with Syncfusion. InitDoc sets the document metadata
 * and builds the fonts, pen, brushes and cell styles kept in instance fields. DrawTitle, DrawTable
 * and the two field methods read those fields, so InitDoc has to run first for each helper.
 * DrawHeader and DrawFooter use only the constant font family and body size, and install top and
 * bottom templates on the document. The page-drawing methods return a PdfLayoutResult whose bounds
 * tell the caller where the drawn element ended, so the next element can be placed below it.
 */
using Syncfusion.Drawing;
using System.Reflection;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Tables;
using System.Linq;
using System.Collections.Generic;
using DalbeTro.Common;
using FenraVel.Resx.Reporting.Documents;

namespace DalbeTro.Pages.Reporting.PediatricianReport
{
    public class PdfHelper
    {
        #region Basic info

        //Options that we can apply to all documents
        private const PdfFontFamily FontFamily = PdfFontFamily.Helvetica;

        //Spacing In-Between Elements
        private int _elementVerticalSpacing = 16;
        /// <summary>
        /// Gap between a table's title and the table, also added to the y of every field line; the
        /// 16-point element spacing above separates a table's given y position from its title.
        /// </summary>
        private int _tableVerticalSpacing = 3;

        //Set typical font sizes.
        private int _titleFontSize = 20;
        private int _bodyFontSize = 10;
        /// <summary>
        /// Used for the table title font, not for column headers, which use the bold body font.
        /// </summary>
        private int _tableHeaderFontSize = 12;

        /// <summary>
        /// These fonts, pen, brushes and styles stay null until InitDoc assigns them.
        /// </summary>
        private PdfStandardFont _bodyFont;
        private PdfStandardFont _bodyFontBold;
        private PdfStandardFont _tableTitleFont;
        /// <summary>
        /// Same instance as _bodyFontBold once InitDoc has run.
        /// </summary>
        private PdfStandardFont _tableHeaderFont;

        /// <summary>
        /// Half-point black pen shared by all three cell styles and by the table border.
        /// </summary>
        private PdfPen _borderPen;
        private PdfSolidBrush _accentColorBrush;
        private PdfSolidBrush _headerBackBrush;
        /// <summary>
        /// Accent color for the title, subtitle, table titles and column header text;
        /// HeaderBackColor fills the column header cells.
        /// </summary>
        private static readonly Color AccentColor = Color.FromArgb(0, 112, 192);
        private static readonly Color HeaderBackColor = Color.FromArgb(251, 228, 213);

        //Use default styles from tables
        private PdfCellStyle _tableDefaultStyle;
        /// <summary>
        /// Only applied to a table when DrawTable is asked for alternating rows.
        /// </summary>
        private PdfCellStyle _tableAlternateStyle;
        private PdfCellStyle _tableHeaderStyle;

        #endregion Basic info

        #region Page Init
        /// <summary>
        /// Calling it again replaces every shared font and style, so tables drawn afterwards pick
        /// up the new instances. The creation date is local time.
        /// </summary>
        public void InitDoc(PdfDocument document, string title)
        {
            document.PageSettings.Size = PdfPageSize.Letter;
            document.DocumentInformation.CreationDate = System.DateTime.Now;
            document.DocumentInformation.Creator = "DalbeTro";
            document.DocumentInformation.Title = title;

            _bodyFont = new PdfStandardFont(FontFamily, _bodyFontSize);
            _bodyFontBold = new PdfStandardFont(FontFamily, _bodyFontSize, PdfFontStyle.Bold);

            _tableHeaderFont = _bodyFontBold;

            _tableTitleFont = new PdfStandardFont(FontFamily, _tableHeaderFontSize, PdfFontStyle.Regular);

            _borderPen = new PdfPen(Color.Black) { Width = 0.5f };

            _accentColorBrush = new PdfSolidBrush(AccentColor);
            _headerBackBrush = new PdfSolidBrush(HeaderBackColor);


            // Default cells are white with the shared border; the alternate style differs only by
            // its light gray background.
            _tableDefaultStyle = new PdfCellStyle()
            {
                Font = _bodyFont,
                BackgroundBrush = PdfBrushes.White,
                BorderPen = _borderPen
            };

            _tableAlternateStyle = new PdfCellStyle()
            {
                Font = _bodyFont,
                BackgroundBrush = new PdfSolidBrush(new PdfColor(240, 240, 240)),
                BorderPen = _borderPen
            };

            _tableHeaderStyle = new PdfCellStyle()
            {
                Font = _tableHeaderFont,
                TextBrush = _accentColorBrush,
                BackgroundBrush = _headerBackBrush,
                BorderPen = _borderPen
            };
        }

        /// <summary>
        /// Builds a 35-point band: report type at y 5 and the "prepared on" line at y 20, both in
        /// dim gray, with the logo at the right edge. The page supplies only the width; the
        /// template is set on the document.
        /// </summary>
        public void DrawHeader(PdfDocument document, PdfPage page, string reportType)
        {
            var pageWidth = page.GetClientSize().Width;

            //Create a page template to draw on
            //Page Template
            PdfPageTemplateElement topTemplate = new PdfPageTemplateElement(new RectangleF(0, 0, pageWidth, 35));

            topTemplate.Graphics.DrawString(reportType, new PdfStandardFont(FontFamily, _bodyFontSize), PdfBrushes.DimGray, 0, 5);

            //Date Stamp
            var bodyString = string.Format(Locale_PediatricianReportDoc.Report_PreparedOn_HeaderLabel, System.DateTime.Today.ToString("MMM d"));
            topTemplate.Graphics.DrawString(bodyString, new PdfStandardFont(FontFamily, _bodyFontSize), PdfBrushes.DimGray, 0, 20);

            //Display Branding
            var assembly = typeof(PdfHelper).GetTypeInfo().Assembly;
            // GetManifestResourceStream returns null when no resource with this exact name is
            // embedded in the assembly.
            var logoStream = assembly.GetManifestResourceStream("DalbeTro.Images.ReportLogo.png");
            var brandingImage = new PdfBitmap(logoStream);
            // The 102 by 18 logo ends flush with the right edge; with a client width of 500 it
            // spans x 398 to 500.
            topTemplate.Graphics.DrawImage(brandingImage, new PointF(pageWidth - 102, 8), new SizeF(102, 18));

            //Draw in the margins
            document.Template.Top = topTemplate;
        }

        /// <summary>
        /// Builds a 35-point bottom band with two centered lines: the disclaimer at y 5 and the
        /// email text in royal blue at y 20.
        /// </summary>
        public void DrawFooter(PdfDocument document, PdfPage page)
        {
            var pageWidth = page.GetClientSize().Width;

            //Create a page template to draw on
            //Page Template
            PdfPageTemplateElement bottomTemplate = new PdfPageTemplateElement(new RectangleF(0, 0, pageWidth, 35));


            PdfTextElement disclaimerText = new PdfTextElement(Locale_PediatricianReportDoc.Footer_Message)
            {
                Font = new PdfStandardFont(FontFamily, _bodyFontSize),
                Brush = PdfBrushes.Black,
                StringFormat = new PdfStringFormat()
                {
                    Alignment = PdfTextAlignment.Center,
                    LineAlignment = PdfVerticalAlignment.Middle
                }
            };
            // Half the page width is the drawing x; with center alignment the text sits mid-page.
            disclaimerText.Draw(bottomTemplate.Graphics, pageWidth / 2, 5);

            PdfTextElement emailText = new PdfTextElement(Locale_PediatricianReportDoc.Footer_EmailAddress)
            {
                Font = new PdfStandardFont(FontFamily, _bodyFontSize),
                Brush = PdfBrushes.RoyalBlue,
                StringFormat = new PdfStringFormat()
                {
                    Alignment = PdfTextAlignment.Center,
                    LineAlignment = PdfVerticalAlignment.Middle
                }
            };
            emailText.Draw(bottomTemplate.Graphics, pageWidth / 2, 20);

            //Draw in the margins
            document.Template.Bottom = bottomTemplate;
        }

        /// <summary>
        /// The title box is 30 points tall at the top of the page, and the subtitle box starts
        /// where the title's bounds end. If the title ends at 24, the subtitle occupies y 24 to 54.
        /// Only the subtitle's result is returned, so callers continue below the subtitle.
        /// </summary>
        public PdfLayoutResult DrawTitle(PdfPage page, string title, string subTitle)
        {
            var pageWidth = page.GetClientSize().Width;

            //Main Title
            var titleResult = (new PdfTextElement(title)
            {
                Font = new PdfStandardFont(FontFamily, _titleFontSize),
                Brush = _accentColorBrush,
                StringFormat = new PdfStringFormat()
                {
                    Alignment = PdfTextAlignment.Center,
                    LineAlignment = PdfVerticalAlignment.Top
                }
            }).Draw(page, new RectangleF(0, 0, pageWidth, 30));

            //Sub Title
            return (new PdfTextElement(subTitle)
            {
                Font = _bodyFontBold,
                Brush = _accentColorBrush,
                StringFormat = new PdfStringFormat()
                {
                    Alignment = PdfTextAlignment.Center,
                    LineAlignment = PdfVerticalAlignment.Middle
                }
            }).Draw(page, new RectangleF(0, titleResult.Bounds.Bottom, pageWidth, 30));
        }

        #endregion Page Init

        #region Page Inner Content

        /// <summary>
        /// The title goes at yPosition + 16 and the table at the title's bottom + 3. With yPosition
        /// 100, the title starts at 116; if it ends at 130, the table starts at 133. Because rows
        /// may break across pages, the returned result can end on a later page than the one passed
        /// in.
        /// </summary>
        public PdfLayoutResult DrawTable(PdfPage page, float yPosition, string title, IEnumerable<string> headers, List<object[]> rows, bool totalRowIncluded = false, float? customWidth = null, bool useAlternatingRowStyle = false, bool useDashAsNone = false)
        {
            var tableTitle = (new PdfTextElement(title)
            {
                Font = _tableTitleFont,
                Brush = _accentColorBrush
            }).Draw(page, 0, yPosition + _elementVerticalSpacing);

            //Draw it
            PdfLightTable pdfLightTable = new PdfLightTable();
            {
                // Specify the data source type of the table
                pdfLightTable.DataSourceType = PdfLightTableDataSourceType.TableDirect;

                // Lets a long table continue onto following pages instead of stopping at the page
                // end.
                pdfLightTable.AllowRowBreakAcrossPages = true;
            }

            pdfLightTable.Style.HeaderStyle = _tableHeaderStyle;
            pdfLightTable.Style.DefaultStyle = _tableDefaultStyle;
            // Without this flag every body row uses the default white style.
            if (useAlternatingRowStyle)
            {
                pdfLightTable.Style.AlternateStyle = _tableAlternateStyle;
            }


            // The header row is shown and drawn again at the top of each page the table continues
            // onto.
            pdfLightTable.Style.ShowHeader = true;
            pdfLightTable.Style.RepeatHeader = true;
            pdfLightTable.Style.BorderPen = _borderPen;
            pdfLightTable.Style.CellPadding = 2;
            // Header and body cells are left-aligned and vertically centered.
            pdfLightTable.Style.HeaderStyle.StringFormat = new PdfStringFormat(PdfTextAlignment.Left, PdfVerticalAlignment.Middle);
            pdfLightTable.Style.DefaultStyle.StringFormat = new PdfStringFormat(PdfTextAlignment.Left, PdfVerticalAlignment.Middle);

            // Columns come only from headers, so each row array is expected to hold one value per
            // header. With no rows, only the header is drawn.
            foreach (var header in headers)
            {
                pdfLightTable.Columns.Add(new PdfColumn(header));
            }

            // With useDashAsNone, {"Ibuprofen", null, ""} becomes {"Ibuprofen", "-", "-"}. Values
            // that are not strings and not null pass through unchanged.
            foreach (var row in rows)
            {
                // With useDashAsNone an empty value shows as a dash.
                pdfLightTable.Rows.Add(useDashAsNone
                    ? row.Select(v => v == null || (v is string text && text.Length == 0) ? "-" : v).ToArray()
                    : row);
            }

            float elementY = tableTitle.Bounds.Bottom + _tableVerticalSpacing;
            // A null width lets the table take its default width; a value is passed to Draw as the
            // table width.
            if (customWidth != null)
            {
                return pdfLightTable.Draw(page, 0, elementY, (float)customWidth);
            }
            else
            {
                return pdfLightTable.Draw(page, 0, elementY);
            }
        }

        /// <summary>
        /// Draws a bold "Name:" label (the report's label strings end with their colon) and the value
        /// on one line, the value starting 4 points right of the label.
        /// </summary>
        public PdfLayoutResult DrawFieldWithValue(PdfPage page, float xPosition, float yPosition, string fieldName, string value, PdfBrush brush = null)
        {
            //Draw Field Label
            PdfTextElement fieldLabel = new PdfTextElement(fieldName)
            {
                Font = _bodyFontBold
            };

            // With no brush, label and value keep the text element's default brush.
            if (brush != null)
            {
                fieldLabel.Brush = brush;
            }

            // The label's returned bounds place the value to its right.
            var fieldResult = fieldLabel.Draw(page, xPosition, yPosition + _tableVerticalSpacing);

            //Draw Field value
            PdfTextElement fieldValue = new PdfTextElement(value)
            {
                Font = _bodyFont
            };

            if (brush != null)
            {
                fieldValue.Brush = brush;
            }
            // The value's layout result is returned, so its bounds mark where this line ends.
            return fieldValue.Draw(page, fieldResult.Bounds.Right + 4, yPosition + _tableVerticalSpacing);
        }

        /// <summary>
        /// Draws one bold label and the values beside it, one per line, wrapped by word within the
        /// space up to the right edge of the page. An empty array draws nothing and returns
        /// priorLayoutResult, so callers can chain calls without checking.
        /// </summary>
        public PdfLayoutResult DrawFieldWithValues(PdfPage page, float xPosition, float yPosition, string fieldName, string[] value, PdfLayoutResult priorLayoutResult, PdfBrush brush = null)
        {
            if (value.Length == 0)
            {
                return priorLayoutResult;
            }

            //Draw Field Label
            PdfTextElement fieldLabel = new PdfTextElement(fieldName)
            {
                Font = _bodyFontBold
            };
            if (brush != null)
            {
                fieldLabel.Brush = brush;
            }
            // The label is drawn 3 points below yPosition, matching DrawFieldWithValue.
            var fieldResult = fieldLabel.Draw(page, xPosition, yPosition + _tableVerticalSpacing);

            //Draw Field values
            var valueJoined = string.Join(System.Environment.NewLine, value);
            PdfTextElement fieldValue = new PdfTextElement(valueJoined)
            {
                Font = _bodyFont,
                StringFormat = new PdfStringFormat()
                {
                    WordWrap = PdfWordWrapType.Word
                }
            };
            if (brush != null)
            {
                fieldValue.Brush = brush;
            }

            var fieldValueX = fieldResult.Bounds.Right + 4;
            // The value block fills the remaining width: with a client width of 540 and a label
            // ending at 120, the values start at 124 and get 416 points.
            var fieldValueWidth = page.GetClientSize().Width - fieldValueX;
            return fieldValue.Draw(page, new PointF(fieldValueX, yPosition + _tableVerticalSpacing), fieldValueWidth, new PdfLayoutFormat()
            {
                Break = PdfLayoutBreakType.FitElement
            });
        }
    }
    #endregion Page Inner Content
}
