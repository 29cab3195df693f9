/*
 * Prints sale tickets, invoices, layaway tickets, drawer commands and reports through
 * ClsImprimirLOCAL and Ticket, then reads the job left in the POS queue and checks it line by
 * line. In the input strings, ¢ separates sections, | separates rows, ¬ separates columns and ¥
 * separates groups. The last ¢ field is the format: 1 gives the narrow ticket and 3 the
 * 133-character page. Expected lines hold exact padding, so any width change must be matched here.
 * Paging is checked through the "Pag. n de m" footer lines: twelve items fit on a page, so
 * thirteen make two pages.
 */
using System;
using System.Linq;
using Xunit;

namespace MyActiveX.Tests
{
    /// <summary>Jobs 1 to 7 and 17: what reaches the default printer (the POS queue's spool folder).</summary>
    public class TicketTests
    {
        const string Queue = "POS";
        /// <summary>
        /// A footer longer than a page line can hold, padded with dots to 133 characters.
        /// </summary>
        static readonly string Pie133 = "Resolucion DIAN 18760000001 de 2026".PadRight(133, '.');

        /// <summary>
        /// Dropping carriage returns lets lines split the same way whether the job uses CRLF or LF.
        /// </summary>
        static string[] Lines(string text) => text.Replace("\r", "").Split('\n');

        /// <summary>
        /// Builds a detail row with seven ¬ fields; for n = 3 it gives "Producto
        /// 3¬3¬3000¬1000¬0¬P03¬19".
        /// </summary>
        static string Item(int n) => $"Producto {n}¬{n}¬{n}000¬1000¬0¬P{n:00}¬19";

        static string[] Paginas(string[] lines) => lines.Where(l => l.StartsWith("www.tienda.example - Pag. ")).ToArray();

        static readonly string[] DosPaginas = { "www.tienda.example - Pag. 1 de 2", "www.tienda.example - Pag. 2 de 2" };

        [Fact]
        public void SaleTicketIsCentredAlignedDottedAndCut()
        {
            string ticket = Spool.Text(Queue, () => new ClsImprimirLOCAL().fnImprimir(
                "TIENDA DEMO|NIT 900.123¢Pan tajado¬2¬6000|Leche¬1¬2500|¢SUBTOTAL¬8500||TOTAL¬8500¢Gracias¢1"));
            var lines = Lines(ticket);
            // The header is centred on the narrow width: 14 spaces, then TIENDA DEMO.
            Assert.Equal("              TIENDA DEMO", lines[0]);
            Assert.Contains("Pan tajado                 2       6000", lines);
            // Total labels are filled with dots to 27 characters and the amount is right-aligned
            // in 12, so an empty total prints as 12 spaces.
            Assert.Contains("SUBTOTAL...................        8500", lines);
            // The empty total entry prints as a blank total line between the two totals.
            int subtotal = Array.IndexOf(lines, "SUBTOTAL...................        8500");
            Assert.Equal(new string(' ', 12), lines[subtotal + 1]);
            Assert.Equal("TOTAL......................        8500", lines[subtotal + 2]);
            Assert.Contains("                Gracias                ", lines);
            Assert.EndsWith("\x1bi\n", ticket);
        }

        [Fact]
        public void HalfLetterInvoicePrintsTwelveItemsAPage()
        {
            // Thirteen items: twelve fill page 1 and the thirteenth moves to page 2.
            string detalle = string.Concat(Enumerable.Range(1, 13).Select(n => Item(n) + "|"));
            string factura = Spool.Text(Queue, () => new ClsImprimirLOCAL().fnImprimir(
                "FACTURA 1|FH¢" + detalle + "¢TOTAL¬91000¢" + Pie133 + "¢3"));
            var lines = Lines(factura);
            int pagina1 = Array.FindIndex(lines, l => l.EndsWith("Pag. 1 de 2"));
            int pagina2 = Array.FindIndex(lines, l => l.EndsWith("Pag. 2 de 2"));
            Assert.True(pagina1 > 0 && pagina2 > pagina1);
            // Item rows start with their P code, so counting lines that start with P before the
            // first footer gives the rows on page 1.
            Assert.Equal(12, lines.Take(pagina1).Count(l => l.StartsWith("P")));
            Assert.Equal(1, lines.Skip(pagina1).Count(l => l.StartsWith("P13")));
            Assert.StartsWith("P01         Producto 1 ", lines.First(l => l.StartsWith("P01")));
            Assert.EndsWith("   19           1        1000           0        1000 ", lines.First(l => l.StartsWith("P01")));
            // Only the first 95 characters of the long footer are kept, followed by 38 spaces to
            // reach 133.
            Assert.Contains(Pie133.Substring(0, 95) + new string(' ', 38), lines);
            // The line after the header holds the date.
            Assert.StartsWith("FECHA: ", lines[1]);
            // A second invoice on the same Ticket counts its own pages, and a short footer line is padded to 133.
            var ticket = new Ticket();
            for (int vez = 0; vez < 2; vez++)
            {
                for (int n = 1; n <= 13; n++)
                    ticket.AddItem($"{n}", $"Producto {n}", $"{n}000", "1000", "0", $"P{n:00}", "19");
                ticket.AddFooterLine("Gracias");
                lines = Lines(Spool.Text(Queue, () => ticket.PrintTicket(3)));
                Assert.Equal(DosPaginas, Paginas(lines));
                Assert.Contains("Gracias".PadRight(133), lines);
            }
        }

        [Fact]
        public void LayawayTicketHoldsThePaymentsBlock()
        {
            var lines = Lines(Spool.Text(Queue, () => new ClsImprimirLOCAL().fnImprimirSeparados(
                "TIENDA DEMO¢Nevera¬1¬900000|¥1¬ABONO¬2026-12-01¬50000|2¬ABONO¬2026-12-08¬70000|¢TOTAL¬900000¢Gracias¢1")));
            // The heading is padded to the ticket width, so the match needs its trailing spaces.
            int bloque = Array.IndexOf(lines, "Informacion de Abonos                  ");
            Assert.True(bloque > 0);
            // Payment rows start four lines below the heading; the columns are fixed-width, so the
            // type text runs straight into the date.
            Assert.Equal("1    ABONO SEPARA2026-12-01      50000", lines[bloque + 4]);
            Assert.Equal("2    ABONO SEPARA2026-12-08      70000", lines[bloque + 5]);
        }

        [Fact]
        public void InformationTicketIsTheHeaderThenFeedAndCut()
        {
            string texto = Spool.Text(Queue, () => new ClsImprimirLOCAL().fnImprimirInformacion("CIERRE DE CAJA|Total 5000¢1¢0¢0"));
            // Each | line prints on its own line, followed by five blank lines and the closing
            // escape sequence.
            Assert.Equal("CIERRE DE CAJA\nTotal 5000\n\n\n\n\n\n\x1bi\n", texto.Replace("\r", ""));
        }

        [Fact]
        public void DrawerCommandsAndPulseReachThePrinter()
        {
            var local = new ClsImprimirLOCAL();
            // fnComandoCajon ends each | part with a newline, while fnComandoCajonNew sends the
            // parts joined with nothing between them.
            Assert.Equal("AB\nCD\n", Spool.Text(Queue, () => local.fnComandoCajon("AB|CD¢1")).Replace("\r", ""));
            Assert.Equal("ABCD", Spool.Text(Queue, () => local.fnComandoCajonNew("AB|CD¢1")));
            // AbrirCajonMonedero sends exactly these five raw bytes as one job.
            Assert.Equal(new byte[] { 0x1B, 0x70, 0x00, 0x19, 0xFA }, Spool.Jobs(Queue, 1, () => local.AbrirCajonMonedero())[0]);
        }

        [Fact]
        public void DamageReportHasItsFourColumns()
        {
            var lines = Lines(Spool.Text(Queue, () => new ClsImprimirLOCAL().fnImprimirAveriasMc(
                "AVERIAS¢F-10¬Caja rota¬3¬1|¢¢" + Pie133 + "¢3")));
            // The code takes 12 characters and the description 98, followed by the two
            // right-aligned numbers.
            Assert.Equal("F-10        " + "Caja rota".PadRight(98) + "          3           1 ", lines.First(l => l.StartsWith("F-10")));
            Assert.Contains("www.tienda.example - Pag. 1 de 1", lines);
            // Thirteen items make two pages, each with the short footer line padded to 133.
            string detalle = string.Concat(Enumerable.Range(1, 13).Select(n => $"F-{n}¬Caja¬{n}¬0|"));
            lines = Lines(Spool.Text(Queue, () => new ClsImprimirLOCAL().fnImprimirAveriasMc("AVERIAS¢" + detalle + "¢¢Firma¢3")));
            Assert.Equal(DosPaginas, Paginas(lines));
            // The footer prints once on each of the two pages.
            Assert.Equal(2, lines.Count(l => l == "Firma".PadRight(133)));
        }

        [Fact]
        public void PaymentReceiptsPrintOnePerGroup()
        {
            // ¥ splits headers, details and footers into matching groups; each group is printed as
            // its own job.
            var recibos = Spool.Jobs(Queue, 2, () => new ClsImprimirLOCAL().fnImprimirAbonoMc(
                "RECIBO 1¥RECIBO 2¢FV-1¬Abono factura¬20000¬80000|¥FV-2¬Abono factura¬5000¬0|¢¢" + Pie133 + "¥" + Pie133 + "¢3"))
                .Select(j => Lines(System.Text.Encoding.UTF8.GetString(j))).ToArray();
            Assert.Equal("RECIBO 1", recibos[0][0]);
            Assert.Equal("FV-1        " + "Abono factura".PadRight(98) + "      20000       80000 ", recibos[0].First(l => l.StartsWith("FV-")));
            Assert.Equal("RECIBO 2", recibos[1][0]);
            Assert.StartsWith("FV-2 ", recibos[1].First(l => l.StartsWith("FV-")));
            // Each group of thirteen items counts its own two pages, and a short footer line is padded to 133.
            string detalle = string.Concat(Enumerable.Range(1, 13).Select(n => $"FV-{n}¬Abono¬{n}000¬0|"));
            recibos = Spool.Jobs(Queue, 2, () => new ClsImprimirLOCAL().fnImprimirAbonoMc(
                "RECIBO 1¥RECIBO 2¢" + detalle + "¥" + detalle + "¢¢Firma 1¥Firma 2¢3"))
                .Select(j => Lines(System.Text.Encoding.UTF8.GetString(j))).ToArray();
            Assert.Equal(DosPaginas, Paginas(recibos[0]));
            Assert.Equal(DosPaginas, Paginas(recibos[1]));
            Assert.Contains("Firma 2".PadRight(133), recibos[1]);
        }

        [Fact]
        public void PosTestTicketAndPrinterLookup()
        {
            var ticket = new Ticket();
            ticket.AddHeaderLine("PRUEBA");
            // A single header line on the narrow width: 16 spaces, then PRUEBA.
            Assert.Equal("                PRUEBA\n", Spool.Text(Queue, () => ticket.PruebaTicketPOS(1)).Replace("\r", ""));
            // The default printer in this test setup is the POS queue.
            Assert.Equal("POS", Ticket.GetImpresoraDefecto());
            Assert.True(ticket.PrinterExists("POS"));
            Assert.False(ticket.PrinterExists("NO_INSTALADA"));
        }
    }
}
