/*
 * Prints sheets of barcode labels through the native printer library, choosing the 32-bit or
 * 64-bit binding by OS bitness. The input text is split on '¥' into labels, and each label on '¢'
 * into up to three columns. For every label the printer port is opened, set up, cleared, drawn on,
 * printed once and closed. The large and small variants differ only in label height and in the y
 * positions of the barcode and text. Both return "OK|Imprime Codigos" or "NO|" followed by the
 * exception message, and both catch any exception rather than throwing.
 */
namespace MyActiveX
{
    using System;
    using System.Drawing.Printing;
    using System.Drawing.Imaging;
    using System.Windows.Forms;

    /// <summary>
    /// Holds no state apart from the bitness flag, so one instance can print many batches.
    /// </summary>
    public class ClsImprimirCodBarrasTSC
    {
        /// <summary>
        /// Read once at construction; it decides which binding every native call goes through.
        /// </summary>
        bool versionSO64 = Environment.Is64BitOperatingSystem;
        
        /// <summary>
        /// Each '¥' group becomes one printed label, and each '¢' entry inside a group becomes one
        /// column on it. Only entries 0 to 2 are drawn, so a fourth entry is ignored. Every entry
        /// needs at least three '|' fields, because campos[2] is read unconditionally.
        /// </summary>
        public string imprimirCodigosTSCTipoGrande(string objDatos)
        {
            // Any exception, whether from a short entry or from a native call, ends the loop;
            // labels printed before it stay printed and the rest are skipped.
            try
            {
                //Descripcion_|Descripcion2_|Codigo¢Descripcion_|Descripcion2_|Codigo¥Descripcion_|Descripcion2_|Codigo
                string[] etiquetas = objDatos.Split('¥');
                // Example: "A|B|1¢C|D|2¥E|F|3" gives two labels, the first with two columns and
                // the second with one.
                for (int i = 0; i < etiquetas.Length; i++)
                {
                    // Open port
                    if (versionSO64)
                    {
                        // The printer name is fixed, so every label goes to that one queue.
                        TSCLIB_DLL_64Bits.openport("TSC TTP-244 Plus");
                        // Label size and print settings are sent again before each label; here
                        // width is "108" and height is "23", and the remaining arguments are the
                        // same in both variants.
                        TSCLIB_DLL_64Bits.setup("108", "23", "2", "8", "0", "3", "0");
                        // Empties the printer's image buffer so nothing drawn for an earlier label
                        // appears again.
                        TSCLIB_DLL_64Bits.clearbuffer();
                    }
                    else
                    {
                        TSCLIB_DLL_32Bits.openport("TSC TTP-244 Plus");
                        TSCLIB_DLL_32Bits.setup("108", "23", "2", "8", "0", "3", "0");
                        TSCLIB_DLL_32Bits.clearbuffer();
                    }

                    // An empty group, such as the one after a trailing '¥', splits into a single
                    // empty entry, and reading its campos[2] ends the run with NO.
                    string[] columnas = etiquetas[i].Split('¢');
                    for (int m = 0; m < columnas.Length; m++)
                    {
                        //---Descripcion1|Descripcion2|Codigo
                        string[] campos = columnas[m].Split('|');
                        
                        // Column 0: the barcode is at x 100, y 30 with height 50, so it spans y 30
                        // to 80. The second text is at y 0 above it and the first text at y 110
                        // below it, both at x 40, which is 60 left of the barcode.
                        if (m == 0)
                        {
                            if (versionSO64)
                            {
                                TSCLIB_DLL_64Bits.barcode("100", "30", "128", "50", "2", "0", "1", "1", campos[2]);
                                TSCLIB_DLL_64Bits.printerfont("40", "0", "3", "0", "1", "1", campos[1]);
                                TSCLIB_DLL_64Bits.printerfont("40", "110", "3", "0", "1", "1", campos[0]);
                            }
                            else
                            {
                                TSCLIB_DLL_32Bits.barcode("100", "30", "128", "50", "2", "0", "1", "1", campos[2]);
                                TSCLIB_DLL_32Bits.printerfont("40", "0", "3", "0", "1", "1", campos[1]);
                                TSCLIB_DLL_32Bits.printerfont("40", "110", "3", "0", "1", "1", campos[0]);
                            }
                        }

                        // The same layout shifted right by 280: barcode at x 380, text at x 320.
                        if (m == 1)
                        {
                            if (versionSO64)
                            {
                                TSCLIB_DLL_64Bits.barcode("380", "30", "128", "50", "2", "0", "1", "1", campos[2]);
                                TSCLIB_DLL_64Bits.printerfont("320", "0", "3", "0", "1", "1", campos[1]);
                                TSCLIB_DLL_64Bits.printerfont("320", "110", "3", "0", "1", "1", campos[0]);
                            }
                            else
                            {
                                TSCLIB_DLL_32Bits.barcode("380", "30", "128", "50", "2", "0", "1", "1", campos[2]);
                                TSCLIB_DLL_32Bits.printerfont("320", "0", "3", "0", "1", "1", campos[1]);
                                TSCLIB_DLL_32Bits.printerfont("320", "110", "3", "0", "1", "1", campos[0]);
                            }
                        }

                        // Shifted another 280: barcode at x 660, text at x 600.
                        if (m == 2)
                        {
                            if (versionSO64)
                            {
                                TSCLIB_DLL_64Bits.barcode("660", "30", "128", "50", "2", "0", "1", "1", campos[2]);
                                TSCLIB_DLL_64Bits.printerfont("600", "0", "3", "0", "1", "1", campos[1]);
                                TSCLIB_DLL_64Bits.printerfont("600", "110", "3", "0", "1", "1", campos[0]);
                            }
                            else
                            {
                                TSCLIB_DLL_32Bits.barcode("660", "30", "128", "50", "2", "0", "1", "1", campos[2]);
                                TSCLIB_DLL_32Bits.printerfont("600", "0", "3", "0", "1", "1", campos[1]);
                                TSCLIB_DLL_32Bits.printerfont("600", "110", "3", "0", "1", "1", campos[0]);
                            }
                        }
                    }

                    // One copy of one set is printed per group, even when the group has fewer than
                    // three columns. The port is then closed, so the next group opens it again.
                    if (versionSO64)
                    {
                        //Print one label
                        TSCLIB_DLL_64Bits.printlabel("1", "1");
                        //Close port
                        TSCLIB_DLL_64Bits.closeport();
                    }
                    else
                    {
                        //Print one label
                        TSCLIB_DLL_32Bits.printlabel("1", "1");
                        //Close port
                        TSCLIB_DLL_32Bits.closeport();
                    }
                }
                // Reached only when every group printed without an exception; the int status codes
                // of the native calls are not checked.
                return "OK|Imprime Codigos";
            }
            catch (Exception ex)
            {
                // The exception message follows "NO|" so the caller can show why printing stopped.
                return "NO|" + ex.Message;
            }
        }

        /// <summary>
        /// Same input format and flow as the large variant, for a shorter label with shorter
        /// barcodes.
        /// </summary>
        public string imprimirCodigosTSCTipoPequeño(string objDatos)
        {
            try
            {
                //Descripcion_|Descripcion2_|Codigo¢Descripcion_|Descripcion2_|Codigo¥Descripcion_|Descripcion2_|Codigo
                string[] etiquetas = objDatos.Split('¥');
                for (int i = 0; i < etiquetas.Length; i++)
                {
                    // Open port
                    if (versionSO64)
                    {
                        TSCLIB_DLL_64Bits.openport("TSC TTP-244 Plus");
                        // Height is "14" instead of "23"; every other setup argument matches the
                        // large label.
                        TSCLIB_DLL_64Bits.setup("108", "14", "2", "8", "0", "3", "0");
                        TSCLIB_DLL_64Bits.clearbuffer();
                    }
                    else
                    {
                        TSCLIB_DLL_32Bits.openport("TSC TTP-244 Plus");
                        TSCLIB_DLL_32Bits.setup("108", "14", "2", "8", "0", "3", "0");
                        TSCLIB_DLL_32Bits.clearbuffer();
                    }                

                    string[] columnas = etiquetas[i].Split('¢');
                    for (int m = 0; m < columnas.Length; m++)
                    {   
                        //---Descripcion1|Descripcion2|Codigo
                        string[] campos = columnas[m].Split('|');            

                        // Column 0: the barcode is at x 100, y 25 with height 25, so it ends at y
                        // 50. The texts are at y 0 and y 70, both at x 40.
                        if (m == 0)
                        {
                            if (versionSO64)
                            {
                                TSCLIB_DLL_64Bits.barcode("100", "25", "128", "25", "2", "0", "1", "1", campos[2]);
                                TSCLIB_DLL_64Bits.printerfont("40", "0", "3", "0", "1", "1", campos[1]);
                                TSCLIB_DLL_64Bits.printerfont("40", "70", "3", "0", "1", "1", campos[0]);
                            }
                            else
                            {
                                TSCLIB_DLL_32Bits.barcode("100", "25", "128", "25", "2", "0", "1", "1", campos[2]);
                                TSCLIB_DLL_32Bits.printerfont("40", "0", "3", "0", "1", "1", campos[1]);
                                TSCLIB_DLL_32Bits.printerfont("40", "70", "3", "0", "1", "1", campos[0]);
                            }
                        }

                        // Offset 275 from column 0: barcode at x 375, text at x 315. This spacing
                        // differs from the 280 used on the large label.
                        if (m == 1)
                        {
                            if (versionSO64)
                            {
                                TSCLIB_DLL_64Bits.barcode("375", "25", "128", "25", "2", "0", "1", "1", campos[2]);
                                TSCLIB_DLL_64Bits.printerfont("315", "0", "3", "0", "1", "1", campos[1]);
                                TSCLIB_DLL_64Bits.printerfont("315", "70", "3", "0", "1", "1", campos[0]);
                            }
                            else
                            {
                                TSCLIB_DLL_32Bits.barcode("375", "25", "128", "25", "2", "0", "1", "1", campos[2]);
                                TSCLIB_DLL_32Bits.printerfont("315", "0", "3", "0", "1", "1", campos[1]);
                                TSCLIB_DLL_32Bits.printerfont("315", "70", "3", "0", "1", "1", campos[0]);
                            }
                        }

                        // Offset 280 from column 1: barcode at x 655, text at x 595.
                        if (m == 2)
                        {
                            if (versionSO64)
                            {
                                TSCLIB_DLL_64Bits.barcode("655", "25", "128", "25", "2", "0", "1", "1", campos[2]);
                                TSCLIB_DLL_64Bits.printerfont("595", "0", "3", "0", "1", "1", campos[1]);
                                TSCLIB_DLL_64Bits.printerfont("595", "70", "3", "0", "1", "1", campos[0]);
                            }
                            else
                            {
                                TSCLIB_DLL_32Bits.barcode("655", "25", "128", "25", "2", "0", "1", "1", campos[2]);
                                TSCLIB_DLL_32Bits.printerfont("595", "0", "3", "0", "1", "1", campos[1]);
                                TSCLIB_DLL_32Bits.printerfont("595", "70", "3", "0", "1", "1", campos[0]);
                            }
                        }
                    }
                    if (versionSO64)
                    {
                        //Print one label
                        TSCLIB_DLL_64Bits.printlabel("1", "1");
                        //Close port
                        TSCLIB_DLL_64Bits.closeport();
                    }
                    else
                    {
                        //Print one label
                        TSCLIB_DLL_32Bits.printlabel("1", "1");
                        //Close port
                        TSCLIB_DLL_32Bits.closeport();
                    }
                }
                return "OK|Imprime Codigos";
            }
            catch (Exception ex)
            {
                return "NO|" + ex.Message;
            }
        }
    }
}
