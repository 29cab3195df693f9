/*
 * Exercises the device calls of ClsImprimirLOCAL and Ticket: the bitness report, fingerprint
 * capture and comparison driven by the HUELLA_MUESTRA environment setting, photo capture to a
 * file, and a message box that a timer dismisses. The same jobs are called through both classes,
 * and the tests expect the same result texts from each.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace MyActiveX.Tests
{
    /// <summary>Jobs 11 to 14: bitness, the fingerprint reader, the camera and the test messages.</summary>
    public class DeviceTests
    {
        [Fact]
        public void VersionSOReportsA64BitSystem()
        {
            Assert.Equal("OK|64", new ClsImprimirLOCAL().fnVersionSO());
            Assert.Equal("OK|64", new Ticket().VersionSO());
        }

        [Fact]
        public void CapturedFingerprintMatchesItselfAndNotAnother()
        {
            string muestra = Path.GetTempFileName(), otra = Path.GetTempFileName();
            // Two different contents give two different samples. The bytes 01 02 03 04 encode in
            // Base64 as "AQIDBA==", which the reader returns after "OK¢".
            File.WriteAllBytes(muestra, new byte[] { 1, 2, 3, 4 });
            File.WriteAllBytes(otra, new byte[] { 9, 8, 7 });
            var local = new ClsImprimirLOCAL();
            try
            {
                Environment.SetEnvironmentVariable("HUELLA_MUESTRA", muestra);
                string captura = local.fnCapturarHuella();
                Assert.Equal("OK¢AQIDBA==", captura);
                Assert.Equal("OK¢SI", local.fnCompararHuellas(captura, local.fnLeerHuella()));
                // Switching the file between capture and reading makes the reader return other
                // bytes, so the comparison through Ticket must answer NO.
                Environment.SetEnvironmentVariable("HUELLA_MUESTRA", otra);
                Assert.Equal("OK¢NO", new Ticket().CompararHuellas(captura, new Ticket().LeerHuella()));
                Environment.SetEnvironmentVariable("HUELLA_MUESTRA", null);
                Assert.StartsWith("ERROR¢", local.fnCapturarHuella());
            }
            finally
            {
                // Environment settings are process-wide, so the setting is cleared even when an
                // assertion fails, keeping other tests from reading these temporary files.
                Environment.SetEnvironmentVariable("HUELLA_MUESTRA", null);
            }
        }

        [Fact]
        public void PhotoIsSavedWhereAskedAtTheAskedSize()
        {
            string carpeta = Path.GetTempPath();
            Assert.Equal("OK¢" + Path.Combine(carpeta, "foto-prueba.jpg"), new ClsImprimirLOCAL().fnCapturarFoto(carpeta, "foto-prueba.jpg", "320", "240"));
            using (var foto = Image.FromFile(Path.Combine(carpeta, "foto-prueba.jpg")))
                Assert.Equal(new Size(320, 240), foto.Size);
            // "ancho" is not a number, so the photo size cannot be parsed; the test expects Ticket
            // to report this as an "ERROR¢" text rather than throwing.
            Assert.StartsWith("ERROR¢", new Ticket().CapturarFoto(carpeta, "x.jpg", "ancho", "240"));
        }

        [Fact]
        public void InvocaMensajeShowsItsBoxAndReturnsAfterOK()
        {
            string texto = null;
            // The message box blocks the thread until it closes. A Windows Forms timer ticks from
            // that box's message loop on the same thread, which lets the handler read the text and
            // press OK.
            var timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().ToList())
                {
                    // Mono's message box draws its text itself; it keeps it in a private field.
                    texto = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                    // Clicking OK ends the modal loop, which lets InvocaMensaje return to the
                    // assertion below.
                    box.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
                }
            };
            timer.Start();
            Assert.Equal("Invocar Msj|OK", new ClsImprimirLOCAL().InvocaMensaje());
            timer.Stop();
            // The text captured during the tick is checked only after the call returns.
            Assert.Contains("Llamada", texto);
        }
    }
}
