// Stand-in for Syncfusion.Pdf.Tables' PdfLightTable (Syncfusion's PDF library, not served here): a
// table of equal-width columns whose rows wrap their text and flow onto following pages, repeating the
// header row on each new page; a row too tall for the space left may break across pages.
using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf.Tables
{
    public enum PdfLightTableDataSourceType
    {
        External,
        TableDirect
    }

    public class PdfCellStyle
    {
        public PdfFont Font { get; set; }
        public PdfBrush BackgroundBrush { get; set; }
        public PdfBrush TextBrush { get; set; }
        public PdfPen BorderPen { get; set; }
        public PdfStringFormat StringFormat { get; set; }
    }

    public class PdfLightTableStyle
    {
        public PdfCellStyle DefaultStyle { get; set; } = new PdfCellStyle();
        public PdfCellStyle AlternateStyle { get; set; }
        public PdfCellStyle HeaderStyle { get; set; } = new PdfCellStyle();
        public bool ShowHeader { get; set; }
        public bool RepeatHeader { get; set; }
        public PdfPen BorderPen { get; set; }
        public float CellPadding { get; set; }
    }

    public class PdfColumn
    {
        public PdfColumn(string columnName)
        {
            ColumnName = columnName;
        }

        public string ColumnName { get; set; }
    }

    public class PdfColumnCollection
    {
        internal readonly List<PdfColumn> Items = new List<PdfColumn>();

        public int Count => Items.Count;

        public void Add(PdfColumn column)
        {
            Items.Add(column);
        }
    }

    public class PdfRowCollection
    {
        internal readonly List<object[]> Items = new List<object[]>();

        public int Count => Items.Count;

        public void Add(object[] values)
        {
            Items.Add(values);
        }
    }

    public class PdfLightTable
    {
        /// <summary>
        /// Draw reads Rows whatever this holds, while Syncfusion's table uses rows added through
        /// Rows only when this is TableDirect.
        /// </summary>
        public PdfLightTableDataSourceType DataSourceType { get; set; } = PdfLightTableDataSourceType.External;
        public bool AllowRowBreakAcrossPages { get; set; }
        public PdfLightTableStyle Style { get; } = new PdfLightTableStyle();
        public PdfColumnCollection Columns { get; } = new PdfColumnCollection();
        public PdfRowCollection Rows { get; } = new PdfRowCollection();

        /// <summary>Draws across the rest of the page width from (x, y).</summary>
        public PdfLayoutResult Draw(PdfPage page, float x, float y)
        {
            return Draw(page, x, y, page.GetClientSize().Width - x);
        }

        /// <summary>
        /// Draws from (x, y) with the given width. The result holds the page the table ended on
        /// and the table's bounds there.
        /// </summary>
        public PdfLayoutResult Draw(PdfPage page, float x, float y, float width)
        {
            var columnCount = Math.Max(Columns.Count, Rows.Items.Select(r => r?.Length ?? 0).DefaultIfEmpty(0).Max());
            if (columnCount == 0)
                return new PdfLayoutResult(page, new RectangleF(x, y, width, 0));

            var layout = new Layout(this, page, x, y, width, width / columnCount);
            var header = Style.ShowHeader && Columns.Count > 0 ? Columns.Items.Select(c => (object)c.ColumnName).ToArray() : null;

            for (var i = 0; i < Rows.Items.Count; i++)
            {
                var style = i % 2 == 1 && Style.AlternateStyle != null ? Style.AlternateStyle : Style.DefaultStyle;
                var row = layout.Prepare(Rows.Items[i], style, columnCount);
                if (i == 0)
                    layout.Begin(header == null ? null : layout.Prepare(header, Style.HeaderStyle, columnCount), row);
                layout.Place(row);
            }
            if (Rows.Items.Count == 0 && header != null)
                layout.Begin(layout.Prepare(header, Style.HeaderStyle, columnCount), null);

            return new PdfLayoutResult(layout.Page, new RectangleF(x, layout.Top, width, layout.Y - layout.Top));
        }

        private sealed class Cell
        {
            internal List<string> Lines;
            internal PdfFont Font;
            internal PdfBrush TextBrush;
            internal PdfBrush BackgroundBrush;
            internal PdfPen BorderPen;
            internal PdfStringFormat Format;
            internal int Drawn;

            internal int Left => Lines.Count - Drawn;
            internal float Height(int lines) => lines * Font.LineHeight;
        }

        private sealed class Layout
        {
            private readonly PdfLightTable _table;
            private readonly float _x;
            private readonly float _width;
            private readonly float _columnWidth;
            private readonly float _padding;
            private Cell[] _header;
            // True while the page holds nothing but this table's header.
            private bool _fresh;

            internal Layout(PdfLightTable table, PdfPage page, float x, float y, float width, float columnWidth)
            {
                _table = table;
                Page = page;
                _x = x;
                Y = Top = y;
                _width = width;
                _columnWidth = columnWidth;
                _padding = table.Style.CellPadding;
            }

            internal PdfPage Page { get; private set; }
            internal float Top { get; private set; }
            internal float Y { get; private set; }

            private float Room => Page.GetClientSize().Height - Y;

            internal Cell[] Prepare(object[] values, PdfCellStyle style, int columnCount)
            {
                var fallback = _table.Style.DefaultStyle ?? new PdfCellStyle();
                var cells = new Cell[columnCount];
                for (var c = 0; c < columnCount; c++)
                {
                    var font = style?.Font ?? fallback.Font ?? new PdfStandardFont(PdfFontFamily.Helvetica, 8);
                    var format = style?.StringFormat ?? fallback.StringFormat ?? new PdfStringFormat();
                    var text = values != null && c < values.Length ? values[c]?.ToString() ?? string.Empty : string.Empty;
                    cells[c] = new Cell
                    {
                        Lines = TextLayout.Wrap(text, font, _columnWidth - 2 * _padding, format.WordWrap),
                        Font = font,
                        Format = format,
                        TextBrush = style?.TextBrush ?? fallback.TextBrush ?? PdfBrushes.Black,
                        BackgroundBrush = style?.BackgroundBrush ?? fallback.BackgroundBrush,
                        BorderPen = style?.BorderPen ?? fallback.BorderPen ?? _table.Style.BorderPen,
                    };
                }
                return cells;
            }

            private float FullHeight(Cell[] row) => row.Max(c => c.Height(c.Left)) + 2 * _padding;

            /// <summary>
            /// Starts the table: when the header and first row do not fit on the rest of the page,
            /// the table starts at the top of the next page.
            /// </summary>
            internal void Begin(Cell[] header, Cell[] firstRow)
            {
                _header = header;
                var needed = (header == null ? 0 : FullHeight(header)) + (firstRow == null ? 0 : FirstPartHeight(firstRow));
                if (Y > 0 && needed > Room)
                {
                    Page = Page.NextPage();
                    Y = Top = 0;
                }
                var fresh = Y == 0;
                DrawHeader();
                _fresh = fresh;
            }

            // The part of the first row that must come with the header: one line of each cell when
            // rows may break across pages, else the whole row.
            private float FirstPartHeight(Cell[] row)
                => _table.AllowRowBreakAcrossPages ? row.Max(c => c.Height(Math.Min(1, c.Left))) + 2 * _padding : FullHeight(row);

            private void DrawHeader()
            {
                if (_header == null)
                    return;
                foreach (var cell in _header)
                    cell.Drawn = 0;
                DrawPart(_header, FullHeight(_header), _header.Select(c => c.Lines.Count).ToArray());
            }

            private void NewPage()
            {
                Page = Page.NextPage();
                Y = Top = 0;
                if (_table.Style.RepeatHeader)
                    DrawHeader();
                _fresh = true;
            }

            internal void Place(Cell[] row)
            {
                while (true)
                {
                    var height = FullHeight(row);
                    if (height <= Room)
                    {
                        DrawPart(row, height, row.Select(c => c.Left).ToArray());
                        return;
                    }

                    if (_table.AllowRowBreakAcrossPages)
                    {
                        var fits = row.Select(c => Math.Min(c.Left, (int)Math.Floor((Room - 2 * _padding) / c.Font.LineHeight + 0.001f))).ToArray();
                        if (Enumerable.Range(0, row.Length).All(i => row[i].Left == 0 || fits[i] >= 1))
                        {
                            DrawPart(row, Room, fits);
                            if (row.All(c => c.Left == 0))
                                return;
                            NewPage();
                            continue;
                        }
                    }

                    if (_fresh)
                    {
                        // Does not fit even on a page of its own: drawn whole, running past the bottom.
                        DrawPart(row, height, row.Select(c => c.Left).ToArray());
                        return;
                    }
                    NewPage();
                }
            }

            /// <summary>Draws the next lines[c] lines of each cell in a band of the given height.</summary>
            private void DrawPart(Cell[] row, float height, int[] lines)
            {
                var graphics = Page.Graphics;
                for (var c = 0; c < row.Length; c++)
                {
                    var cell = row[c];
                    var rect = new RectangleF(_x + c * _columnWidth, Y, _columnWidth, height);
                    graphics.DrawRectangle(cell.BorderPen, cell.BackgroundBrush, rect);

                    var part = cell.Lines.GetRange(cell.Drawn, lines[c]);
                    cell.Drawn += lines[c];
                    var textHeight = cell.Height(part.Count);
                    var inner = height - 2 * _padding;
                    var top = Y + _padding;
                    if (cell.Format.LineAlignment == PdfVerticalAlignment.Middle)
                        top += (inner - textHeight) / 2;
                    else if (cell.Format.LineAlignment == PdfVerticalAlignment.Bottom)
                        top += inner - textHeight;
                    graphics.DrawLines(part, cell.Font, cell.TextBrush, rect.X + _padding, top, _columnWidth - 2 * _padding, cell.Format.Alignment);
                }
                Y += height;
                _fresh = false;
            }
        }
    }
}
