// Stand-in for iTextSharp 5 (iTextSharp.text, iTextSharp.text.pdf), which no registry serves: only the members that
// MyActiveX's Ticket calls. The document is laid out here and written as a real PDF by PdfPig when it is closed.
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using iTextSharp.text.pdf;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Writer;

namespace iTextSharp.text
{
    public class Rectangle
    {
        public Rectangle(float width, float height) { Width = width; Height = height; }
        public float Width { get; }
        public float Height { get; }
    }

    public static class Element
    {
        public const int ALIGN_CENTER = 1;
    }

    public class BaseColor
    {
        public static readonly BaseColor BLACK = new BaseColor();
    }

    public class Font
    {
        public enum FontFamily { HELVETICA }
        public const int NORMAL = 0;
        /// <summary>
        /// Only the size is kept, and family, style and colour are ignored; iTextSharp applies
        /// them. All text here is drawn from the single font in FontFile.
        /// </summary>
        public Font(FontFamily family, float size, int style, BaseColor color) { Size = size; }
        public float Size { get; }
    }

    public class Phrase
    {
        public Phrase(string text, Font font) { Text = text; Font = font; }
        public string Text { get; }
        public Font Font { get; }
    }

    public class Image
    {
        internal byte[] Bytes;
        internal bool IsJpeg;
        private float scale = 1f;

        public static Image GetInstance(System.Drawing.Image image, ImageFormat format)
        {
            var result = new Image { IsJpeg = format.Guid == ImageFormat.Jpeg.Guid, Width = image.Width, Height = image.Height };
            using (var ms = new MemoryStream())
            {
                image.Save(ms, result.IsJpeg ? ImageFormat.Jpeg : ImageFormat.Png);
                result.Bytes = ms.ToArray();
            }
            return result;
        }

        public float Width { get; private set; }
        public float Height { get; private set; }
        internal float ScaledWidth => Width * scale;
        internal float ScaledHeight => Height * scale;

        public void ScalePercent(float percent) { scale = percent / 100f; }
    }

    public class Document : IDisposable
    {
        private const string FontFile = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
        private const float Padding = 2f;
        private readonly Rectangle pageSize;
        private readonly float left, right, top, bottom;
        private readonly List<PdfPTable> tables = new List<PdfPTable>();
        internal PdfWriter Writer;

        public Document(Rectangle pageSize, float marginLeft, float marginRight, float marginTop, float marginBottom)
        {
            this.pageSize = pageSize;
            left = marginLeft; right = marginRight; top = marginTop; bottom = marginBottom;
        }

        /// <summary>
        /// Open does nothing, and Add accepts tables before it; iTextSharp throws a
        /// DocumentException when content is added to a document that is not yet open.
        /// </summary>
        public void Open() { }

        public bool Add(PdfPTable table)
        {
            tables.Add(table);
            return true;
        }

        public void Close()
        {
            if (Writer == null) return;
            var builder = new PdfDocumentBuilder();
            var font = builder.AddTrueTypeFont(File.ReadAllBytes(FontFile));
            var page = builder.AddPage(pageSize.Width, pageSize.Height);
            double y = pageSize.Height - top;
            foreach (var table in tables)
            {
                double usable = pageSize.Width - left - right;
                double width = usable * table.WidthPercentage / 100.0;
                double x0 = left + (usable - width) / 2;
                double columnWidth = width / table.NumColumns;
                foreach (var row in table.Rows())
                {
                    double height = row.Max(c => c.Cell.Height);
                    if (y - height < bottom)
                    {
                        page = builder.AddPage(pageSize.Width, pageSize.Height);
                        y = pageSize.Height - top;
                    }
                    foreach (var placed in row)
                    {
                        var cell = placed.Cell;
                        double cx = x0 + placed.Column * columnWidth, cw = cell.Colspan * columnWidth;
                        if (cell.BorderWidthTop > 0)
                            page.DrawLine(new PdfPoint(cx, y), new PdfPoint(cx + cw, y), cell.BorderWidthTop);
                        if (cell.Image != null)
                        {
                            double iw = cell.Image.ScaledWidth, ih = cell.Image.ScaledHeight;
                            double ix = Align(cell.HorizontalAlignment, cx, cw, iw);
                            var box = new PdfRectangle(ix, y - Padding - ih, ix + iw, y - Padding);
                            if (cell.Image.IsJpeg) page.AddJpeg(cell.Image.Bytes, box); else page.AddPng(cell.Image.Bytes, box);
                        }
                        else if (!string.IsNullOrEmpty(cell.Phrase.Text))
                        {
                            double size = cell.Phrase.Font.Size;
                            var baseline = new PdfPoint(0, y - Padding - size);
                            var letters = page.MeasureText(cell.Phrase.Text, size, baseline, font);
                            double tw = letters.Count == 0 ? 0 : letters[letters.Count - 1].EndBaseLine.X;
                            page.AddText(cell.Phrase.Text, size, new PdfPoint(Align(cell.HorizontalAlignment, cx, cw, tw), baseline.Y), font);
                        }
                    }
                    y -= height;
                }
            }
            Writer.Write(builder.Build());
            Writer = null;
        }

        // Left for 0 and the justified values, centred for 1, right for 2, inside the cell's padding.
        private static double Align(int alignment, double x, double width, double content)
        {
            if (alignment == 1) return x + (width - content) / 2;
            if (alignment == 2) return x + width - Padding - content;
            return x + Padding;
        }

        public void Dispose() { Close(); }
    }
}

namespace iTextSharp.text.pdf
{
    public class PdfWriter : IDisposable
    {
        private Stream stream;

        public static PdfWriter GetInstance(Document document, Stream stream)
        {
            var writer = new PdfWriter { stream = stream };
            document.Writer = writer;
            return writer;
        }

        internal void Write(byte[] pdf)
        {
            stream.Write(pdf, 0, pdf.Length);
            stream.Close();
        }

        public void Dispose() { stream?.Dispose(); }
    }

    public class PdfPCell
    {
        public PdfPCell(Phrase phrase) { Phrase = phrase; }
        public PdfPCell(Image image) { Image = image; }
        internal Phrase Phrase { get; }
        internal Image Image { get; }
        /// <summary>
        /// Border is stored but never read by the layout, and cells get a border only through
        /// BorderWidthTop. iTextSharp gives a PdfPCell a box border on all four sides by default.
        /// </summary>
        public int Border { get; set; }
        public float BorderWidthTop { get; set; }
        public int HorizontalAlignment { get; set; }
        public int Colspan { get; set; } = 1;

        // One line of text at iText's default leading of 1.5 times the font size, or the scaled image, plus padding.
        internal double Height => 2 * 2f + (Image != null ? Image.ScaledHeight : Phrase.Font.Size * 1.5);
    }

    public class PdfPTable
    {
        private readonly List<PdfPCell> cells = new List<PdfPCell>();

        public PdfPTable(int numColumns) { NumColumns = numColumns; }
        public int NumColumns { get; }
        public float WidthPercentage { get; set; } = 80f;

        public void AddCell(PdfPCell cell) { cells.Add(cell); }

        internal struct Placed { public PdfPCell Cell; public int Column; }

        // Cells fill a row left to right by their colspan; a cell that does not fit starts the next row.
        internal IEnumerable<List<Placed>> Rows()
        {
            var row = new List<Placed>();
            int column = 0;
            foreach (var cell in cells)
            {
                int span = Math.Max(1, Math.Min(cell.Colspan, NumColumns));
                if (column + span > NumColumns && row.Count > 0)
                {
                    yield return row;
                    row = new List<Placed>();
                    column = 0;
                }
                row.Add(new Placed { Cell = cell, Column = column });
                column += span;
            }
            if (row.Count > 0) yield return row;
        }
    }
}
