// Stand-in for the DYMO label SDK (DYMO.Label.Framework), which no registry serves: only the members MyActiveX's
// ClsImprimirCodBarras calls. A .label file is XML; an object is any element whose <Name> child matches, and its
// text is its <Text> child. Printing sends the filled-in label XML to the named CUPS queue (a renderer stand-in).
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DYMO.Label.Framework
{
    public interface ILabel
    {
        bool SetObjectText(string objectName, string text);
        void Print(string printerName);
    }

    public static class Label
    {
        public static ILabel Open(string fileName) { return new LabelFile(XDocument.Load(fileName)); }
    }

    internal class LabelFile : ILabel
    {
        private readonly XDocument document;

        public LabelFile(XDocument document) { this.document = document; }

        public bool SetObjectText(string objectName, string text)
        {
            var obj = document.Descendants().FirstOrDefault(e => (string)e.Element("Name") == objectName);
            if (obj == null) return false;
            obj.SetElementValue("Text", text);
            return true;
        }

        public void Print(string printerName)
        {
            string file = Path.GetTempFileName();
            try
            {
                document.Save(file);
                Stubs.CupsLp.Print(printerName, file, 1);
            }
            finally { File.Delete(file); }
        }
    }
}
