using System;

namespace MyActiveX
{
    /// <summary>
    /// The cash drawer hangs on the receipt printer, which opens it when it receives the ESC/POS
    /// pulse command ESC p 0 25 250.
    /// </summary>
    public class Drawer
    {
        public static void AbrirCajonMonedero()
        {
            byte[] pulso = { 0x1B, 0x70, 0x00, 0x19, 0xFA };
            RawPrinterHelper.SendBytesToPrinter(Ticket.GetImpresoraDefecto(), pulso);
        }
    }
}
