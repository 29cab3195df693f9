/*
 * Checks barcode label printing by capturing the jobs each call leaves in a printer queue.
 * Template labels are parsed as XML, and their named objects are read by Name. TSC jobs are split
 * into CRLF-separated commands and compared with exact coordinates, so any layout change must
 * update these strings. Result strings are checked too, including the error text when an entry is
 * short of fields.
 */
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace MyActiveX.Tests
{
    /// <summary>Jobs 9 and 10: barcode labels on the template printer and on the TSC printer.</summary>
    public class LabelTests
    {
        const string Tsc = "TSC_TTP-244_Plus";

        /// <summary>
        /// Empty entries are dropped, so a trailing CRLF adds no empty command.
        /// </summary>
        static string[] Commands(byte[] job) => Encoding.UTF8.GetString(job).Split(new[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);

        [Fact]
        public void TemplateLabelsPrintOnePerRecordOnTheNamedPrinter()
        {
            string resultado = null;
            // Two ¢-separated records lead to two jobs, one per record; each record's fourth |
            // field is the queue name.
            var labels = Spool.Jobs("LabelWriter450", 2, () => resultado = new ClsImprimirLOCAL().fnImprimeCodBarras(
                "Pan tajado|500 g|7701234567890|LabelWriter450¢Leche|1 L|7709876543210|LabelWriter450|GranCodBarras"))
                .Select(j => XDocument.Parse(Encoding.UTF8.GetString(j).TrimStart('\uFEFF'))).ToArray();
            Assert.Equal("Imprime Codigos|OK", resultado);
            // Returns the Text child of the first element whose Name child equals nombre.
            string Texto(XDocument label, string nombre) => (string)label.Descendants().First(e => (string)e.Element("Name") == nombre).Element("Text");
            Assert.Equal(new[] { "Pan tajado", "500 g", "7701234567890" }, new[] { "DESCRIPCION1", "DESCRIPCION2", "CODIGO" }.Select(n => Texto(labels[0], n)));
            Assert.Equal("7709876543210", Texto(labels[1], "CODIGO"));
            // The two records must give different PaperName values.
            Assert.NotEqual((string)labels[0].Root.Element("PaperName"), (string)labels[1].Root.Element("PaperName"));
            // An entry with only three fields gives the NO result.
            Assert.Equal("NO IMPRIME CODIGOS|NO", new ClsImprimirLOCAL().fnImprimeCodBarras("Pan|500 g|770123"));
        }

        [Fact]
        public void TscLabelsPrintOnePerGroupInTheLargeLayout()
        {
            string resultado = null;
            // ¥ separates groups and ¢ separates entries; three entries in two groups give two
            // jobs, and one result part per group.
            var jobs = Spool.Jobs(Tsc, 2, () => resultado = new ClsImprimirLOCAL().fnImprimeCodBarrasTSC("Pan|500 g|770123¢Leche|1 L|770987¥Arroz|1 kg|770555", "GRANDE"));
            Assert.Equal("Imprime Codigos|OK|Imprime Codigos", resultado);
            // In GRANDE the second column is shifted 280 dots right: the barcode moves from x 100
            // to 380 and the text from x 40 to 320.
            Assert.Equal(new[] { "SIZE 108 mm, 23 mm", "GAP 3 mm, 0 mm", "SPEED 2", "DENSITY 8", "CLS",
                "BARCODE 100,30,\"128\",50,2,0,1,1,\"770123\"", "TEXT 40,0,\"3\",0,1,1,\"500 g\"", "TEXT 40,110,\"3\",0,1,1,\"Pan\"",
                "BARCODE 380,30,\"128\",50,2,0,1,1,\"770987\"", "TEXT 320,0,\"3\",0,1,1,\"1 L\"", "TEXT 320,110,\"3\",0,1,1,\"Leche\"",
                "PRINT 1,1" }, Commands(jobs[0]));
            // The third entry opens a new group, so it is in the first column of the second job.
            Assert.Contains("BARCODE 100,30,\"128\",50,2,0,1,1,\"770555\"", Commands(jobs[1]));
        }

        [Fact]
        public void TscSmallLayoutFillsUpToThreeColumns()
        {
            var job = Commands(Spool.Jobs(Tsc, 1, () => new ClsImprimirLOCAL().fnImprimeCodBarrasTSC("A|a|1¢B|b|2¢C|c|3¢D|d|4", "PEQUENO"))[0]);
            Assert.Equal("SIZE 108 mm, 14 mm", job[0]);
            // PEQUENO places barcodes at x 100, 375 and 655; four entries are passed, but only
            // these three BARCODE commands appear in the single job.
            Assert.Equal(new[] { "BARCODE 100,25,\"128\",25,2,0,1,1,\"1\"", "BARCODE 375,25,\"128\",25,2,0,1,1,\"2\"", "BARCODE 655,25,\"128\",25,2,0,1,1,\"3\"" },
                job.Where(c => c.StartsWith("BARCODE")));
            // Text in the third column sits at x 595, with the second field at y 0 and the first
            // at y 70.
            Assert.Equal(new[] { "TEXT 595,0,\"3\",0,1,1,\"c\"", "TEXT 595,70,\"3\",0,1,1,\"C\"" }, job.Where(c => c.StartsWith("TEXT 595")));
        }

        [Fact]
        public void TscEntryWithoutItsCodeIsReported()
        {
            // The missing code field comes back as the runtime's index-out-of-range message after
            // NO.
            Assert.Equal("Imprime Codigos|NO|Index was outside the bounds of the array.", new ClsImprimirLOCAL().fnImprimeCodBarrasTSC("Pan|500 g", "GRANDE"));
        }
    }
}
