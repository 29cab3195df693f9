using System;
using System.Collections.Generic;
using System.Drawing;
using iTextSharp.text.pdf.qrcode;

namespace iTextSharp.text.pdf
{
    /**
     * This class generates QR-codes for a content.
     */
    public class BarcodeQRCode
    {
        /// <summary>
        /// This is set once by the constructor. Both image methods read it and assume it is not
        /// null.
        /// </summary>
        private ByteMatrix bm;

        /**
        * Create a QR-Code
        * @param content
        *            a text
        * @param width
        *            the bar-code width
        * @param height
        *            the bar-code height
        * @param hints
        *            provide additional parameters for encoding the barcode, may be null
        */
        public BarcodeQRCode(String content, int width, int height, IDictionary<EncodeHintType, Object> hints)
        {
            QRCodeWriter writer = new QRCodeWriter();
            //The ZXing BitMatrix has a copy of the QRCode image that can "easily" be accessed
            bm = writer.Encode(content, width, height, hints);
        }

        private byte[] GetBitMatrix()
        { //the bitmap is created from the ZXing BitMatrix
            int width = bm.GetWidth();
            int height = bm.GetHeight();
            // Rows are packed one bit per module, most significant bit first, and padded to whole
            // bytes. Width 21 gives a stride of (21+7)/8 = 3.
            int stride = (width + 7) / 8;
            byte[] b = new byte[stride * height];
            sbyte[][] bitMatrix = bm.GetArray();
            for (int y = 0; y < height; y++)
            {
                sbyte[] bitMatrixY = bitMatrix[y];

                for (int x = 0; x < width; x++)
                {
                    if (bitMatrixY[x] != 0)
                    {
                        // With width 21, x = 10 and y = 2, this sets byte 3*2 + 1 = 7 with mask
                        // 0x80 >> 2 = 0x20.
                        int offset = stride * y + x / 8;
                        b[offset] |= (byte)(0x80 >> (x % 8));
                    }
                }
            }
            return b;
        }

        public Bitmap GetImage()
        {
            sbyte[][] matriz = bm.GetArray();
            // The bitmap has one pixel per module, so any scaling for print is up to the caller.
            Bitmap bitmapPicture = new Bitmap(bm.GetWidth(), bm.GetHeight());
            Graphics gPicture = Graphics.FromImage(bitmapPicture);
            gPicture.Clear(Color.White);
            for (int i = 0; i < matriz.Length; i++)
            {
                for (int j = 0; j < matriz[i].Length; j++)
                {
                    if (matriz[i][j] != 0)
                    {
                        gPicture.FillRectangle(Brushes.Black, j, i, 1, 1);
                    }
                    else
                    {
                        gPicture.FillRectangle(Brushes.White, j, i, 1, 1);
                    }
                }
            }
            gPicture.Dispose();
            return bitmapPicture;
        }

    }
}
