/*
 * Checks PDF output: the Base64 PDF that Ticket returns, the PDF sent to the POS queue, and the
 * cells Ticket builds for each line. In Lineas, | separates lines and ¥ separates a line's text,
 * size, alignment and kind. The ¢ fields after it give the printer, the characters per line and a
 * size. PdfPig extracts the words for comparison, and the QR test decodes the image again with
 * ZXing.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;
using UglyToad.PdfPig;
using Xunit;

namespace MyActiveX.Tests
{
    /// <summary>Jobs 3 (printer 4), 15, 16 and 19: the PDF tickets and the QR image.</summary>
    public class PdfTests
    {
        /// <summary>
        /// The row of dashes and the empty entry produce no words, so the extracted text goes
        /// straight from the title to "Año".
        /// </summary>
        const string Lineas = "CIERRE DE CAJA¥16¥CENTRO¥TEXTO|------------------------------¥16¥CENTRO¥TEXTO||Año 2026 señor¥8¥IZQUIERDA¥TEXTO|Total¥8¥DERECHA¥TEXTO";

        static string Texto(byte[] pdf)
        {
            // Words from all pages are joined with single spaces, so layout and line breaks do not
            // affect comparisons.
            using (var document = PdfDocument.Open(pdf))
                return string.Join(" ", document.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
        }

        /// <summary>
        /// Counts TicketGlo_*.pdf temp files, so a test can check that the count is unchanged.
        /// </summary>
        static int PdfTemporales() => Directory.GetFiles(Path.GetTempPath(), "TicketGlo_*.pdf").Length;

        [Fact]
        public void InformationPdfComesBackAsBase64()
        {
            int antes = PdfTemporales();
            // Printer "x" is not a number, and the call still returns a PDF as Base64.
            string resultado = new Ticket().PrintTicketInformacionTextoPDF(Lineas + "¢x¢22¢16");
            Assert.StartsWith("OK|", resultado);
            Assert.Equal(antes, PdfTemporales());
            using (var document = PdfDocument.Open(Convert.FromBase64String(resultado.Substring(3))))
            {
                var page = document.GetPage(1);
                // Page size in points: 226 wide and 840 tall.
                Assert.Equal(226, page.Width);
                Assert.Equal(840, page.Height);
                Assert.Equal("CIERRE DE CAJA Año 2026 señor Total", string.Join(" ", page.GetWords().Select(w => w.Text)));
                // 22 characters a line take the 16 pt font.
                Assert.Equal(16, page.Letters[0].PointSize, 1);
            }
        }

        [Fact]
        public void InformationPdfRejectsBadInput()
        {
            // A line with only three fields, and a character count that is not a number, both give
            // NO.
            Assert.StartsWith("NO|", new Ticket().PrintTicketInformacionTextoPDF("CIERRE¥16¥CENTRO¢x¢47¢16"));
            Assert.StartsWith("NO|", new Ticket().PrintTicketInformacionTextoPDF(Lineas + "¢x¢muchos¢16"));
        }

        [Fact]
        public void InformationTicketOnPrinterFourPrintsThePdf()
        {
            // Printer 4 makes fnImprimirInformacion send a PDF, so the job is parsed as a PDF and
            // not as text.
            var job = Spool.Jobs("POS", 1, () => new ClsImprimirLOCAL().fnImprimirInformacion(Lineas + "¢4¢47¢16"))[0];
            Assert.Equal("CIERRE DE CAJA Año 2026 señor Total", Texto(job));
        }

        [Fact]
        public void Base64PdfReachesTheDefaultPrinter()
        {
            // Drops the "OK|" prefix, keeping only the Base64.
            string pdf64 = new Ticket().PrintTicketInformacionTextoPDF(Lineas + "¢x¢47¢16").Substring(3);
            string resultado = null;
            var job = Spool.Jobs("POS", 1, () => resultado = new Ticket().PrintInformacionPDF64(pdf64))[0];
            Assert.Equal("OK", resultado);
            Assert.Equal("CIERRE DE CAJA Año 2026 señor Total", Texto(job));
        }

        [Fact]
        public void CellRulesAlignmentImagesAndRule()
        {
            var ticket = new Ticket();
            // An unknown alignment name maps to 0, the same as IZQUIERDA.
            Assert.Equal(new[] { 1, 0, 2, 3, 8, 0 },
                new[] { "CENTRO", "IZQUIERDA", "DERECHA", "JUSTIFICAR", "JUSTIFICAR_TODO", "OTRO" }.Select(ticket.alinearTextoPDF));
            // A text of 40 dashes becomes a rule: a 0.75 top border over 8 columns.
            PdfPCell regla = ticket.obtenerDatosCelda(new string('-', 40), "8", 2, "TEXTO");
            Assert.Equal(0.75f, regla.BorderWidthTop);
            Assert.Equal(8, regla.Colspan);
            // Base64 that is not an image gives the empty cell over the whole table; a real image is centred.
            PdfPCell vacia = ticket.obtenerDatosCelda("aG9sYQ==", "8", 2, "IMAGEN");
            Assert.Equal(new[] { 16, 0 }, new[] { vacia.Colspan, vacia.HorizontalAlignment });
            string png;
            // A blank 300×100 bitmap, turned into bytes and Base64, is accepted as an image.
            using (var logo = new Bitmap(300, 100))
                png = Convert.ToBase64String(Ticket.Convertir_Imagen_Bytes(logo));
            Assert.Equal(Element.ALIGN_CENTER, ticket.obtenerDatosCelda(png, "8", 0, "IMAGEN").HorizontalAlignment);
        }

        [Fact]
        public void QrImageDecodesBackToItsContent()
        {
            // Both square and non-square sizes must decode; with ?., a failed decode compares as
            // null and the test fails.
            using (var qr = new BarcodeQRCode("https://tienda.example/f/1", 200, 200, null).GetImage())
                Assert.Equal("https://tienda.example/f/1", new ZXing.BarcodeReader().Decode(qr)?.Text);
            using (var qr = new BarcodeQRCode("https://tienda.example/f/1", 300, 200, null).GetImage())
                Assert.Equal("https://tienda.example/f/1", new ZXing.BarcodeReader().Decode(qr)?.Text);
        }
    }
}
