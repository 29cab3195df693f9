// Stand-in for iTextSharp's iTextSharp.text.pdf.qrcode, which no registry serves: QRCodeWriter hands the encoding on
// to ZXing.Net and returns a ByteMatrix whose non-zero entries are the dark modules.
using System;
using System.Collections.Generic;
using System.Linq;

namespace iTextSharp.text.pdf.qrcode
{
    public enum EncodeHintType { ERROR_CORRECTION, CHARACTER_SET }

    public class ByteMatrix
    {
        private readonly sbyte[][] bytes;

        public ByteMatrix(int width, int height)
        {
            bytes = Enumerable.Range(0, height).Select(_ => new sbyte[width]).ToArray();
        }

        public int GetWidth() { return bytes.Length == 0 ? 0 : bytes[0].Length; }
        public int GetHeight() { return bytes.Length; }
        public sbyte[][] GetArray() { return bytes; }
    }

    public class QRCodeWriter
    {
        public ByteMatrix Encode(string contents, int width, int height, IDictionary<EncodeHintType, object> hints)
        {
            var zxingHints = hints?.ToDictionary(h => (ZXing.EncodeHintType)Enum.Parse(typeof(ZXing.EncodeHintType), h.Key.ToString()), h => h.Value);
            var bits = new ZXing.QrCode.QRCodeWriter().encode(contents, ZXing.BarcodeFormat.QR_CODE, width, height, zxingHints);
            var matrix = new ByteMatrix(bits.Width, bits.Height);
            for (int y = 0; y < bits.Height; y++)
                for (int x = 0; x < bits.Width; x++)
                    matrix.GetArray()[y][x] = (sbyte)(bits[x, y] ? 1 : 0);
            return matrix;
        }
    }
}
