/*
 * Sends bytes to a named Windows printer through the spooler, unchanged. SendBytesToPrinter opens
 * the printer, starts a RAW document and one page, writes all the bytes in a single WritePrinter
 * call, then ends the page, the document and the handle in the reverse order. SendFileToPrinter
 * reads the whole file into memory and goes the same way. Spooler failures come back as false, not
 * as exceptions, so callers must check the result.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace MyActiveX
{
    /// <summary>
    /// Sends bytes to a printer as they are, through the Windows spooler API in winspool.Drv, as
    /// one document of data type RAW.
    /// </summary>
    public class RawPrinterHelper
    {
        /// <summary>
        /// Mirrors the Win32 DOC_INFO_1 structure that StartDocPrinter takes at level 1; the
        /// sequential layout keeps the fields in the order the API expects, and ANSI strings match
        /// the A entry points.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public class DOCINFOA
        {
            [MarshalAs(UnmanagedType.LPStr)] public string pDocName;
            /// <summary>
            /// Left null, so the job goes to the printer's port rather than into a file.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)] public string pOutputFile;
            /// <summary>
            /// Set to "RAW" so the spooler passes the bytes straight through without driver
            /// rendering, which lets ESC/POS commands such as the drawer pulse reach the device.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)] public string pDataType;
        }

        [DllImport("winspool.Drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPStr)] string szPrinter, out IntPtr hPrinter, IntPtr pd);

        [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "StartDocPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool StartDocPrinter(IntPtr hPrinter, Int32 level, [In, MarshalAs(UnmanagedType.LPStruct)] DOCINFOA di);

        [DllImport("winspool.Drv", EntryPoint = "EndDocPrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "StartPagePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool StartPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "EndPagePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool EndPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "WritePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool WritePrinter(IntPtr hPrinter, byte[] pBytes, Int32 dwCount, out Int32 dwWritten);

        /// <summary>
        /// Returns true when every byte was written. On failure the spooler's error code is in
        /// Marshal.GetLastWin32Error.
        /// </summary>
        public static bool SendBytesToPrinter(string szPrinterName, byte[] bytes)
        {
            IntPtr hPrinter;
            Int32 dwWritten = 0;
            bool bSuccess = false;
            DOCINFOA di = new DOCINFOA();
            di.pDocName = "MyActiveX Ticket";
            di.pDataType = "RAW";

            // The nesting ends a page or document and closes the handle only when its matching
            // start or open succeeded, so the spooler is not asked to end something it never
            // began.
            if (OpenPrinter(szPrinterName, out hPrinter, IntPtr.Zero))
            {
                if (StartDocPrinter(hPrinter, 1, di))
                {
                    if (StartPagePrinter(hPrinter))
                    {
                        // Both conditions must hold: if WritePrinter returns true but only 3 of
                        // the drawer pulse's 5 bytes are written, the result is still false.
                        bSuccess = WritePrinter(hPrinter, bytes, bytes.Length, out dwWritten) && dwWritten == bytes.Length;
                        EndPagePrinter(hPrinter);
                    }
                    // The return values of the end and close calls are ignored, so bSuccess
                    // reflects only the write.
                    EndDocPrinter(hPrinter);
                }
                ClosePrinter(hPrinter);
            }
            return bSuccess;
        }

        public static bool SendFileToPrinter(string szPrinterName, string szFileName)
        {
            // A missing or unreadable file throws from File.ReadAllBytes before the printer is
            // opened.
            return SendBytesToPrinter(szPrinterName, File.ReadAllBytes(szFileName));
        }
    }
}
