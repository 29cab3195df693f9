using System;
using System.IO;
using DYMO.Label.Framework;

namespace MyActiveX
{
    /// <summary>
    /// Prints one barcode label from a DYMO .label template that ships beside MyActiveX.dll. The
    /// templates hold the text objects DESCRIPCION1 and DESCRIPCION2 and the Code128 barcode
    /// object CODIGO.
    /// </summary>
    public class ClsImprimirCodBarras
    {
        public string imprimirCodigoBarras(string descripcion1, string descripcion2, string codigo, string impresora, string archivoLabel)
        {
            try
            {
                string ruta = Path.Combine(Path.GetDirectoryName(typeof(ClsImprimirCodBarras).Assembly.Location), archivoLabel);
                ILabel label = Label.Open(ruta);
                label.SetObjectText("DESCRIPCION1", descripcion1);
                label.SetObjectText("DESCRIPCION2", descripcion2);
                label.SetObjectText("CODIGO", codigo);
                label.Print(impresora);
                return "OK";
            }
            catch (Exception ex)
            {
                return "NO|" + ex.Message;
            }
        }
    }
}
