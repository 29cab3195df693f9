/*
 * Drives fnDisplayVFD against a device that logs what it receives into Registro. Recibido notes
 * the log's length, runs the call, waits, and returns only the bytes added after that point, so
 * each test sees just its own traffic. The argument takes the form port|settings¥command¥data, and
 * each test checks both the bytes sent and the "DISPLAY VFD|status|message" result.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace MyActiveX.Tests
{
    /// <summary>Job 8: the customer display on /dev/ttyUSB9, whose stand-in records what it receives (stubs/vfd).</summary>
    public class DisplayTests
    {
        const string Registro = Spool.Folder + "VFD/display.bin";

        static byte[] Recibido(Action action)
        {
            long antes = new FileInfo(Registro).Length;
            action();
            // This pause gives the device time to record what it received before the log is read;
            // without it, bytes could be missed.
            System.Threading.Thread.Sleep(300);
            return File.ReadAllBytes(Registro).Skip((int)antes).ToArray();
        }

        static string Display(string datos) => new ClsImprimirLOCAL().fnDisplayVFD(datos);

        [Fact]
        public void ClearSendsItsCommand()
        {
            string resultado = null;
            Assert.Equal(new byte[] { 0x1B, 0xEB }, Recibido(() => resultado = Display("/dev/ttyUSB9|9600,n,8,1¥LIMPIAR¥")));
            Assert.Equal("DISPLAY VFD|OK|HEXADECIMAL ESCRITO", resultado);
        }

        [Fact]
        public void MessageSendsTextAndHexRunsPaddedToForty()
        {
            string resultado = null;
            var bytes = Recibido(() => resultado = Display("/dev/ttyUSB9|9600,n,8,1¥MENSAJE¥AB0x1B41hCD"));
            Assert.Equal("DISPLAY VFD|OK|MENSAJE ENVIADO", resultado);
            // "AB0x1B41hCD" yields A and B, the hex run 1B 41, then C and D, which is 6 bytes
            // padded with 34 spaces to 40.
            Assert.Equal(new byte[] { 0x41, 0x42, 0x1B, 0x41, 0x43, 0x44 }.Concat(Enumerable.Repeat((byte)0x20, 34)), bytes);
        }

        [Fact]
        public void MessageOverFortyIsRefusedAfterTheStatusQuery()
        {
            string resultado = null;
            // Forty-one characters is one over the limit, so the call refuses the message and no
            // byte reaches the log.
            Assert.Empty(Recibido(() => resultado = Display("/dev/ttyUSB9|9600,n,8,1¥MENSAJE¥" + new string('X', 41))));
            Assert.Equal("DISPLAY VFD|NO|LA CADENA SUPERA LA LONGITUD MAXIMA (40 CARACTERES).", resultado);
        }

        [Fact]
        public void MissingSilentOrMalformedDevicesAreReported()
        {
            Assert.Equal("DISPLAY VFD|NO|EL DISPOSITIVO NO FUNCIONA, POR FAVOR VERIFIFQUE.", Display("/dev/ttyUSB7|9600,n,8,1¥MENSAJE¥AB"));
            Assert.Equal("DISPLAY VFD|NO|EL DISPOSITIVO NO RESPONDE, POR FAVOR VERIFIFQUE.", Display("/dev/ttyUSB8|9600,n,8,1¥MENSAJE¥AB"));
            // Without the closing ¥ after LIMPIAR, the argument is reported as malformed.
            Assert.Equal("DISPLAY VFD|NO|LOS DATOS NO CUENTAN CON LA CADENA CORRECTA.", Display("/dev/ttyUSB9|9600,n,8,1¥LIMPIAR"));
        }
    }
}
