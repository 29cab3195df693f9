// Stand-in for Spire.PDF's PdfDocument, which no registry serves: only the members MyActiveX's Ticket calls.
// Merging hands on to PdfPig. Printing is a renderer stand-in: the PDF itself goes to the named CUPS queue
// (CUPS accepts PDF) with `lp`, as many copies as asked.
using System;
using System.IO;
using System.Linq;
using UglyToad.PdfPig.Writer;

namespace Spire.Pdf
{
    public enum PdfPrintPageScaling { ActualSize, FitSize }

    public class PdfDocumentBase : IDisposable
    {
        internal byte[] Bytes;

        public void Dispose() { Bytes = null; }
    }

    public class PdfDocument : PdfDocumentBase
    {
        public PdfDocument() { PrintDocument = new PdfPrintDocument(this); }

        public static PdfDocumentBase MergeFiles(Stream[] streams)
        {
            var files = streams.Select(s => { var ms = new MemoryStream(); s.CopyTo(ms); return ms.ToArray(); }).ToList();
            return new PdfDocumentBase { Bytes = PdfMerger.Merge(files) };
        }

        public void LoadFromFile(string fileName) { Bytes = File.ReadAllBytes(fileName); }

        public PdfDocumentBase PDFStandard { set { Bytes = value.Bytes; } }
        public PdfPrintPageScaling PageScaling { get; set; }
        public string PrinterName { get; set; }
        public PdfPrintDocument PrintDocument { get; }
    }

    public class PdfPrinterSettings
    {
        public short Copies { get; set; } = 1;
    }

    public class PdfPrintDocument
    {
        private readonly PdfDocument document;

        internal PdfPrintDocument(PdfDocument document) { this.document = document; }

        public PdfPrinterSettings PrinterSettings { get; } = new PdfPrinterSettings();

        public void Print()
        {
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, document.Bytes);
            try { Stubs.CupsLp.Print(document.PrinterName, file, PrinterSettings.Copies); }
            finally { File.Delete(file); }
        }
    }
}
