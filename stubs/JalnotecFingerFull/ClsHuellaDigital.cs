// Stand-in for the fingerprint reader and camera library JalnotecFingerFull (a device): only the members MyActiveX
// calls. The reader's sample is the file that the environment setting HUELLA_MUESTRA names, returned as Base64 text;
// the camera's photo is a blank image of the asked size. Results are "OK¢..." and errors "ERROR¢...".
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace JalnotecFingerFull
{
    public class ClsHuellaDigital
    {
        public string capturarHuella() { return LeerLector(); }

        public string leerHuella() { return LeerLector(); }

        public string compararHuellas(string huellaCaptura, string huellaLectura)
        {
            try
            {
                byte[] captura = Muestra(huellaCaptura), lectura = Muestra(huellaLectura);
                return Convert.ToBase64String(captura) == Convert.ToBase64String(lectura) ? "OK¢SI" : "OK¢NO";
            }
            catch (FormatException)
            {
                return "ERROR¢LA HUELLA NO TIENE UN FORMATO VALIDO";
            }
        }

        public string capturarFoto(string rutaGuardar, string nombreArchivo, string tHor, string tVer)
        {
            string ruta = Path.Combine(rutaGuardar, nombreArchivo);
            using (var foto = new Bitmap(Convert.ToInt32(tHor), Convert.ToInt32(tVer)))
            {
                using (var g = Graphics.FromImage(foto)) g.Clear(Color.White);
                foto.Save(ruta, ImageFormat.Jpeg);
            }
            return "OK¢" + ruta;
        }

        private static string LeerLector()
        {
            string archivo = Environment.GetEnvironmentVariable("HUELLA_MUESTRA");
            if (string.IsNullOrEmpty(archivo) || !File.Exists(archivo))
                return "ERROR¢NO SE DETECTA EL LECTOR DE HUELLA";
            return "OK¢" + Convert.ToBase64String(File.ReadAllBytes(archivo));
        }

        // Takes a sample as returned by capturarHuella or leerHuella, with or without its "OK¢".
        private static byte[] Muestra(string huella)
        {
            return Convert.FromBase64String(huella.Substring(huella.LastIndexOf('¢') + 1));
        }
    }
}
