/*
 * Exposes printing and device actions as methods that each take one delimited string and return a
 * "label|result" string. Most print methods create a new Ticket, split the input on '¢' into
 * sections, and assign those sections to User* properties. The setters parse each section and
 * append header, item, total or footer lines to the current ticket, and a Print* call on the
 * ticket then outputs it. The setters must therefore run after the new Ticket is created and
 * before printing, since they write into whatever ticket the field holds. Barcode, display,
 * fingerprint and photo calls are handed to helper classes, and their results are wrapped.
 */
using System;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Windows.Forms;


namespace MyActiveX
{
    public class ClsImprimirLOCAL
    {
        /// <summary>
        /// The ticket that the User* setters append to; each print method replaces it before any
        /// setter runs.
        /// </summary>
        Ticket ticket = new Ticket();
        ClsImprimirCodBarras imprimir = new ClsImprimirCodBarras();
        ClsImprimirCodBarrasTSC imprimirTSC = new ClsImprimirCodBarrasTSC();
        LineDisplayVFD clsDisplay = new LineDisplayVFD();

        /*///////////////////////////////IMPRESION FORMATO FACTURA*/
        private string mStr_UserEncabezado;
        /// <summary>
        /// Each backing field keeps the last text assigned; for the detail fields, the setter first
        /// removes the trailing character.
        /// </summary>
        private string mStr_UserDetalle;
        private string mStr_UserDetalleSeparado;
        private string mStr_UserDetalleMc;
        private string mStr_UserTotal;
        private string mStr_UserPie;

        /*/////////////////////////////////IMPRESION FORMATO AVERIAS MEDIA CARTA*/
        private string mStr_UserEncabezadoAveriasMc;
        private string mStr_UserDetalleAveriasMc;
        private string mStr_UserPieAveriasMc;

        /*/////////////////////////////////IMPRESION FORMATO ABONO APLICACION MEDIA CARTA*/
        private string mStr_UserEncabezadoAbonoMc;
        private string mStr_UserDetalleAbonoMc;
        private string mStr_UserPieAbonoMc;


        public string AbrirCajonMonedero()
        {
            // Returns the same OK text whatever the drawer call does; only an exception would stop
            // it.
            Drawer.AbrirCajonMonedero();
            return "Cajon|OK";
        }

        public string InvocaMensaje()
        {
            MessageBox.Show("Llamada");
            return "Invocar Msj|OK";
        }

        /// <summary>
        /// Input is "header¢printer"; the header lines are added before PrintComandoCajon runs. A
        /// non-numeric printer number makes Convert.ToInt32 throw FormatException, and input
        /// without '¢' throws IndexOutOfRangeException; neither is caught here.
        /// </summary>
        public string fnComandoCajon(string datos)
        {
            ticket = new Ticket();
            string[] arrDatos = datos.Split('¢');
            string datosEncab = arrDatos[0];
            int imp = Convert.ToInt32(arrDatos[1]);
            UserEncabezado = datosEncab;
            ticket.PrintComandoCajon(imp);
            return "Comando Cajon|OK";
        }

        /// <summary>
        /// Same parsing as fnComandoCajon, ending in PrintComandoCajonNew.
        /// </summary>
        public string fnComandoCajonNew(string datos)
        {
            ticket = new Ticket();
            string[] arrDatos = datos.Split('¢');
            string datosEncab = arrDatos[0];
            int imp = Convert.ToInt32(arrDatos[1]);
            UserEncabezado = datosEncab;
            ticket.PrintComandoCajonNew(imp);
            return "Comando Cajon|OK";
        }

        public string fnPruebaMsj(string datos)
        {
            ticket = new Ticket();
            ticket.pruebaMsjBox();
            return "OK|MENSAJE";
        }


        /// <summary>
        /// The input is header¢printer¢characters per line¢table columns, and all four fields are
        /// parsed even though only printer 4 uses the last two. Only printer 1 and printer 4 print
        /// anything, yet every value returns the same OK text.
        /// </summary>
        public string fnImprimirInformacion(string datos)
        {
            // The new ticket comes first, so the header setter adds its lines to an empty ticket.
            ticket = new Ticket();
            string[] arrDatos = datos.Split('¢');
            string datosEncab = arrDatos[0];
            int imp = Convert.ToInt32(arrDatos[1]);

            int cantCaracteres = Convert.ToInt32(arrDatos[2]);
            int cantColumnasTabla = Convert.ToInt32(arrDatos[3]);

            if (imp == 1)
            {
                UserEncabezado = datosEncab;
                ticket.PrintTicketInformacion(imp);
            }
            else
            {
                if (imp == 4)
                {
                    UserEncabezado = datosEncab;
                    ticket.PrintTicketInformacionPDF(imp, cantCaracteres, cantColumnasTabla);
                }
            }

            return "Imprime Factura|OK";
        }

        /// <summary>
        /// Input is "header¢detail¢totals¢footer¢printer". Printer 1 takes three-field detail items
        /// through UserDetalle; any other number takes seven-field items through UserDetalleMc. The
        /// sections are assigned in the order header, detail, totals, footer, which is the order
        /// the ticket receives them.
        /// </summary>
        public string fnImprimir(string datos)
        {
            ticket = new Ticket();
            string[] arrDatos = datos.Split('¢');
            string datosEncab = arrDatos[0];
            string datosDetalle = arrDatos[1];
            string datosTotal = arrDatos[2];
            string datosPie = arrDatos[3];
            int imp = Convert.ToInt32(arrDatos[4]);

            UserEncabezado = datosEncab;
            if (imp == 1)
                UserDetalle = datosDetalle;
            else
                UserDetalleMc = datosDetalle;
            UserTotal = datosTotal;
            UserPie = datosPie;
            ticket.PrintTicket(imp);

            return "Imprime Factura|OK";
        }

        /// <summary>
        /// For printer 1 the detail section is "main¥separate": the part before '¥' feeds
        /// UserDetalle, and a non-empty part after it feeds UserDetalleSeparado. A '¥' must then be
        /// present, because arrdatosDetalle[1] is read. Other printers get the whole section, '¥'
        /// included, as seven-field items.
        /// </summary>
        public string fnImprimirSeparados(string datos)
        {
           ticket = new Ticket();
           string[] arrDatos = datos.Split('¢');
           string datosEncab = arrDatos[0];
           string datosTotal = arrDatos[2];
           string datosPie = arrDatos[3];
           int imp = Convert.ToInt32(arrDatos[4]);

           string datosDetalleMc = arrDatos[1];
           string[] arrdatosDetalle = datosDetalleMc.Split('¥');
            
           UserEncabezado = datosEncab;

           if(imp == 1)
           {    
               UserDetalle = arrdatosDetalle[0];
               if (arrdatosDetalle[1] != "")
               {
                   UserDetalleSeparado = arrdatosDetalle[1];
               }
           }
           else
               UserDetalleMc = datosDetalleMc;
  
           UserTotal = datosTotal;
           UserPie = datosPie;
           ticket.PrintTicketSeparados(imp);

           return "Imprime Factura|OK";
        }

        /// <summary>
        /// Static, and it shows a modal box, so it blocks until the user closes it.
        /// </summary>
        public static string fnPrueba(string datos)
        {
            MessageBox.Show("Prueba de Mensaje desde DLL|" + datos);
            return "OK";
        }

        /// <summary>
        /// Each piece between '|' characters becomes one header line, empty pieces included: "A||B"
        /// adds "A", "" and "B".
        /// </summary>
        public string UserEncabezado
        {
            get
            {
                return mStr_UserEncabezado;
            }
            set
            {
                mStr_UserEncabezado = value;
                string[] arrEncabezado = mStr_UserEncabezado.Split('|');
                foreach (string ln in arrEncabezado)
                {
                    ticket.AddHeaderLine(ln);
                } 
            }
        }

        public string UserDetalle
        {
            get
            {
                return mStr_UserDetalle;
            }
            set
            {
                mStr_UserDetalle = value;

                // Drops the final character, which the input is expected to end with as a '|'
                // after the last item. An empty value makes Substring(0, -1) throw
                // ArgumentOutOfRangeException.
                mStr_UserDetalle = mStr_UserDetalle.Substring(0, mStr_UserDetalle.Length - 1);
                
                string[] arrDetalle = mStr_UserDetalle.Split('|');
                foreach (string det in arrDetalle)
                {
                    string[] arrItem = det.Split('¬');
                    // Fields are passed in the order 1, 0, 2: item "a¬b¬c" becomes AddItem("b",
                    // "a", "c"). An item with fewer than three fields throws.
                    ticket.AddItem(arrItem[1], arrItem[0], arrItem[2]);
                }
            }
        }

        public string UserDetalleSeparado
        {
            get
            {
                return mStr_UserDetalleSeparado;
            }
            set
            {
                mStr_UserDetalleSeparado = value;

                mStr_UserDetalleSeparado = mStr_UserDetalleSeparado.Substring(0, mStr_UserDetalleSeparado.Length - 1);

                string[] arrDetalle = mStr_UserDetalleSeparado.Split('|');
                foreach (string det in arrDetalle)
                {
                    string[] arrItem = det.Split('¬');
                    // The four fields are passed in their given order.
                    ticket.AddItemSeparado(arrItem[0], arrItem[1], arrItem[2], arrItem[3]);
                }
            }
        }

        public string UserDetalleMc
        {
            get
            {
                return mStr_UserDetalleMc;
            }
            set
            {
                mStr_UserDetalleMc = value;

                mStr_UserDetalleMc = mStr_UserDetalleMc.Substring(0, mStr_UserDetalleMc.Length - 1);

                string[] arrDetalle = mStr_UserDetalleMc.Split('|');
                foreach (string det in arrDetalle)
                {
                    string[] arrItem = det.Split('¬');
                    // Seven fields, with the first two swapped as in UserDetalle: "a¬b¬c¬d¬e¬f¬g"
                    // calls AddItem("b", "a", "c", "d", "e", "f", "g").
                    ticket.AddItem(arrItem[1], arrItem[0], arrItem[2], arrItem[3], arrItem[4], arrItem[5], arrItem[6]);
                }
            }
        }

        public string UserTotal
        {
            get
            {
                return mStr_UserTotal;
            }
            set
            {
                // Unlike the detail setters, no trailing character is dropped here.
                mStr_UserTotal = value;     

                string[] arrTotales = mStr_UserTotal.Split('|');
                foreach (string tot in arrTotales)
                {
                    string[] arrItemTot = tot.Split('¬');

                    // A piece with an empty label adds an empty total row without reading a value.
                    // A non-empty label needs a '¬' and a value, or arrItemTot[1] throws. Example:
                    // "Subtotal¬10||Total¬12" adds ("Subtotal","10"), ("","") and ("Total","12").
                    if(arrItemTot[0] != "")
                        ticket.AddTotal(arrItemTot[0], arrItemTot[1]);
                    else
                        ticket.AddTotal(arrItemTot[0], "");
                }

                // One empty row is always appended after the last total.
                ticket.AddTotal("", "");
            }
        }

        public string UserPie
        {
            get
            {
                return mStr_UserPie;
            }
            set
            {
                mStr_UserPie = value;
                // Footer text is split on '|' the same way as header text, one line per piece.
                string[] arrPie = mStr_UserPie.Split('|');
                foreach (string ln in arrPie)
                {
                    ticket.AddFooterLine(ln);
                }
            }
        }

        /// <summary>
        /// The input has the same five sections as fnImprimir. Detail items are added only for
        /// printer 3; other printers get the header and footer only.
        /// </summary>
        public string fnImprimirAveriasMc(string datos)
        {
            ticket = new Ticket();
            string[] arrDatos = datos.Split('¢');
            string datosEncab = arrDatos[0];
            string datosDetalleAveriasMc = arrDatos[1];
            string datosTotal = arrDatos[2];
            string datosPie = arrDatos[3];
            int imp = Convert.ToInt32(arrDatos[4]);

            UserEncabezadoAveriasMc = datosEncab;
            if(imp == 3)
               UserDetalleAveriasMc = datosDetalleAveriasMc;
            UserPieAveriasMc = datosPie;
            ticket.PrintTicketAveriasMc(imp);

            return "Imprime Averias Media Carta|OK";
        }

        public string UserEncabezadoAveriasMc
        {
            get
            {
                return mStr_UserEncabezadoAveriasMc;
            }
            set
            {
                mStr_UserEncabezadoAveriasMc = value;
                string[] arrEncabezado = mStr_UserEncabezadoAveriasMc.Split('|');
                foreach (string ln in arrEncabezado)
                {
                    ticket.AddHeaderLine(ln);
                }
            }
        }

        public string UserDetalleAveriasMc
        {
            get
            {
                return mStr_UserDetalleAveriasMc;
            }
            set
            {
                mStr_UserDetalleAveriasMc = value;

                // Same trailing-character trim as the invoice detail, with the same failure on an
                // empty value.
                mStr_UserDetalleAveriasMc = mStr_UserDetalleAveriasMc.Substring(0, mStr_UserDetalleAveriasMc.Length - 1);

                string[] arrDetalle = mStr_UserDetalleAveriasMc.Split('|');
                foreach (string det in arrDetalle)
                {
                    string[] arrItem = det.Split('¬');
                    // The four fields are passed in their given order, unlike the swapped invoice
                    // items.
                    ticket.AddItem(arrItem[0], arrItem[1], arrItem[2], arrItem[3]);
                }
            }
        }

        public string UserPieAveriasMc
        {
            get
            {
                return mStr_UserPieAveriasMc;
            }
            set
            {
                mStr_UserPieAveriasMc = value;
                string[] arrPie = mStr_UserPieAveriasMc.Split('|');
                foreach (string ln in arrPie)
                {
                    ticket.AddFooterLine(ln);
                }
            }
        }


        /// <summary>
        /// The display helper is recreated on each call, and its result text follows "DISPLAY
        /// VFD|".
        /// </summary>
        public string fnDisplayVFD(string datos)
        {
            clsDisplay = new LineDisplayVFD();
            string result = clsDisplay.mensajeDisplayVFD(datos);

            return "DISPLAY VFD|" + result;
        }

        public string fnVersionSO()
        {

            try
            {
                // Reports the OS, not the process: a 32-bit process on 64-bit Windows still gets
                // "OK|64".
                bool is64 = Environment.Is64BitOperatingSystem;
                if (is64)
                    return "OK|64";
                else
                    return "OK|32";
            }
            catch (Exception ex)
            {
                return "ERROR|" + ex;
            }
        }

        /// <summary>
        /// The fingerprint and photo helpers' result strings are returned unchanged. Errors come
        /// back as "ERROR¢" plus the exception's full text, using '¢' rather than the '|' that
        /// other methods use.
        /// </summary>
        public string fnCapturarHuella()
        {
            try
            {
                JalnotecFingerFull.ClsHuellaDigital objHuella = new JalnotecFingerFull.ClsHuellaDigital();
                return objHuella.capturarHuella();
            }
            catch (Exception ex)
            {
                return "ERROR¢" + ex;
            }
        }

        public string fnLeerHuella()
        {
            try
            {
                JalnotecFingerFull.ClsHuellaDigital objLeerHuella = new JalnotecFingerFull.ClsHuellaDigital();
                return objLeerHuella.leerHuella();
            }
            catch (Exception ex)
            {
                return "ERROR¢" + ex;
            }
        }

        public string fnCompararHuellas(string huellaCaptura, string huellaLectura)
        {
            try
            {
                JalnotecFingerFull.ClsHuellaDigital objCompararHuella = new JalnotecFingerFull.ClsHuellaDigital();
                return objCompararHuella.compararHuellas(huellaCaptura, huellaLectura);
            }
            catch (Exception ex)
            {
                return "ERROR¢" + ex;
            }
        }

        public string fnCapturarFoto(string rutaGuardar, string nombreArchivo, string tHor, string tVer)
        {
            try
            {
                JalnotecFingerFull.ClsHuellaDigital objCapturarFoto = new JalnotecFingerFull.ClsHuellaDigital();
                return objCapturarFoto.capturarFoto(rutaGuardar, nombreArchivo, tHor, tVer);
            }
            catch (Exception ex)
            {
                return "ERROR¢" + ex;
            }
        }

        /// <summary>
        /// Same five sections as fnImprimir, but header, detail and footer each hold '¥' groups,
        /// and group i of each makes ticket i, printed on its own. The header's group count drives
        /// the loop, so the footer, and for printer 3 the detail, need at least as many groups.
        /// Example: header "H1¥H2" with footer "F1¥F2" prints two tickets.
        /// </summary>
        public string fnImprimirAbonoMc(string datos)
        {
            ticket = new Ticket();
            string[] arrDatos = datos.Split('¢');
            string datosEncab = arrDatos[0];
            string datosDetalleAbonoMc = arrDatos[1];
            string datosTotal = arrDatos[2];
            string datosPie = arrDatos[3];
            int imp = Convert.ToInt32(arrDatos[4]);

            string[] arrDatosEncab = datosEncab.Split('¥');
            string[] arrDatosDet = datosDetalleAbonoMc.Split('¥');
            string[] arrDatosPie = datosPie.Split('¥');

            for (int i = 0; i < arrDatosEncab.Length; i++)
            {
                // The backing fields and the ticket are made anew per group.
                ticket = new Ticket();
                mStr_UserEncabezadoAbonoMc = null;
                mStr_UserDetalleAbonoMc = null;
                mStr_UserPieAbonoMc = null;

                UserEncabezadoAbonoMc = arrDatosEncab[i];
                if (imp == 3)
                    UserDetalleAbonoMc = arrDatosDet[i];
                UserPieAbonoMc = arrDatosPie[i];
                ticket.PrintTicketAbonoMc(imp);                
            }

            return "Imprime Abono Media Carta|OK";
        }

        public string UserEncabezadoAbonoMc
        {
            get
            {
                return mStr_UserEncabezadoAbonoMc;
            }
            set
            {
                mStr_UserEncabezadoAbonoMc = value;
                string[] arrEncabezado = mStr_UserEncabezadoAbonoMc.Split('|');
                foreach (string ln in arrEncabezado)
                {
                    ticket.AddHeaderLine(ln);
                }
            }
        }

        public string UserDetalleAbonoMc
        {
            get
            {
                return mStr_UserDetalleAbonoMc;
            }
            set
            {
                mStr_UserDetalleAbonoMc = value;

                // Drops the trailing character as the other detail setters do; an empty group
                // throws here.
                mStr_UserDetalleAbonoMc = mStr_UserDetalleAbonoMc.Substring(0, mStr_UserDetalleAbonoMc.Length - 1);

                string[] arrDetalle = mStr_UserDetalleAbonoMc.Split('|');
                foreach (string det in arrDetalle)
                {
                    string[] arrItem = det.Split('¬');
                    ticket.AddItem(arrItem[0], arrItem[1], arrItem[2], arrItem[3]);
                }
            }
        }

        public string UserPieAbonoMc
        {
            get
            {
                return mStr_UserPieAbonoMc;
            }
            set
            {
                mStr_UserPieAbonoMc = value;
                string[] arrPie = mStr_UserPieAbonoMc.Split('|');
                foreach (string ln in arrPie)
                {
                    ticket.AddFooterLine(ln);
                }
            }
        }

        /// <summary>
        /// Each '¢' entry is "desc1|desc2|code|printer", with an optional fifth field naming a
        /// label template that defaults to "PeqCodBarras.label". Only the last entry's result is
        /// returned. Any exception yields the fixed NO text with no detail.
        /// </summary>
        public string fnImprimeCodBarras(string datos)
        {
            try
            {
                imprimir = new ClsImprimirCodBarras();
                string[] arrdatos = datos.Split('¢');
                string result = "OK";
                for (int i = 0; i < arrdatos.Length; i++)
                {
                    string[] arrdetalle = arrdatos[i].Split('|');
                    string Descripcion1 = arrdetalle[0];
                    string Descripcion2 = arrdetalle[1];
                    string Codbarras = arrdetalle[2];
                    string Impresora = arrdetalle[3];
                    string tipo = "PeqCodBarras.label";
                    
                    if(arrdetalle.Length >= 5)
                        tipo = arrdetalle[4] + ".label"; //PeqCodBarras | GranCodBarras

                    result = imprimir.imprimirCodigoBarras(Descripcion1, Descripcion2, Codbarras, Impresora, tipo);
                }

                return "Imprime Codigos|" + result;
            }
            catch(Exception)
            {
                return "NO IMPRIME CODIGOS|NO";
            }
        }

        /// <summary>
        /// TipoImpresion must equal "GRANDE" exactly, including case, for large labels; any other
        /// value prints small ones. The inner methods catch their own errors, so a failure comes
        /// back as "Imprime Codigos|NO|message" rather than the fixed NO text below.
        /// </summary>
        public string fnImprimeCodBarrasTSC(string datos, string TipoImpresion)
        {
            try
            {
                imprimirTSC = new ClsImprimirCodBarrasTSC();
                string result = "OK";
                //Descripcion_|Descripcion2_|Codigo¢Descripcion_|Descripcion2_|Codigo¥Descripcion_|Descripcion2_|Codigo¢Descripcion_|Descripcion2_|Codigo¥Descripcion_|Descripcion2_|Codigo
                if(TipoImpresion == "GRANDE")
                    result = imprimirTSC.imprimirCodigosTSCTipoGrande(datos);
                else
                    result = imprimirTSC.imprimirCodigosTSCTipoPequeño(datos);

                return "Imprime Codigos|" + result;
            }
            catch (Exception)
            {
                return "NO IMPRIME CODIGOS|NO";
            }
        }
    }
}
