/*
 * Drives a serial-port line display: it clears the screen or writes a message mixing plain text
 * and raw bytes. mensajeDisplayVFD is the entry point. It parses a '¥'-separated request, marks
 * the port as present through verificarDisplayVFD, then calls limpiarPantallaDisplay or
 * enviarMensajeDisplay. Each of those opens the port through MyOpen, which sends a probe and needs
 * a reply starting with "F", and each closes the port in its finally block. Messages are first
 * split by ParseMessage into arrSendToVFD and then written piece by piece. Each method reports
 * back as an "OK|text" or "NO|text" string, and callers split that string on '|'.
 */
using System;
using System.IO.Ports;
using System.Collections;
using System.Threading;

namespace MyActiveX
{
    public class LineDisplayVFD
    {
        /// <summary>
        /// Set to true by verificarDisplayVFD when the requested port name exists; MyOpen refuses
        /// to open anything while it is false. Nothing in the class sets it back to false.
        /// </summary>
        private bool deviceFound;
        private string device;
        private int baudRate;
        /// <summary>
        /// Replaced by a new SerialPort on each MyOpen call; the public clear and send methods
        /// close it in their finally blocks.
        /// </summary>
        private SerialPort serial;

        /// <summary>
        /// Built by ParseMessage and read by enviarMensajeDisplay: each entry is an object[] of
        /// {kind, text}, where kind "txt" is written as a string and kind "int" is a two-digit hex
        /// string written as one byte.
        /// </summary>
        private ArrayList arrSendToVFD;
        private string[] ports;

        /// <summary>
        /// Display width per message: ParseMessage rejects longer messages and pads shorter ones
        /// with spaces to exactly this count, counting each hex byte as one character.
        /// </summary>
        private int cantCaracter = 40;

        /// <summary>
        /// Opens the port named by Dispositivo and, when checkDevice is true, sends a probe and
        /// waits for a reply. It returns "OK|..." only if the port opened and, when checked, the
        /// reply began with "F". Any other outcome, or any exception, yields "NO|reason".
        /// </summary>
        private string MyOpen(bool isUpgrade, bool checkDevice, string Velocidad, string Dispositivo)
        {
            try
            {
                string ret = 
                    "NO|INICIANDO...";

                // deviceFound must already be set by verificarDisplayVFD, or no port is touched.
                if (deviceFound)
                {
                    //Get Baud Rate.
                    string rate = Velocidad;
                    device = Dispositivo;
                    // Only the part before the first comma is used, e.g. "9600,N,8,1" gives 9600.
                    // A Velocidad with no comma makes Substring throw, and the catch turns that
                    // into a "NO|" result.
                    baudRate = int.Parse(rate.Substring(0,
                                                        rate.IndexOf(",")));

                    //Is device port active.
                    if (Array.IndexOf(SerialPort.GetPortNames(), device)
                        >= 0)
                    {
                        //Open port.
                        serial =
                            new SerialPort();
                        serial.PortName =
                            device;
                        // In upgrade mode the parsed rate is ignored and 57600 is used.
                        if (isUpgrade == true)
                        {
                            serial.BaudRate =
                                57600;
                        }
                        else
                        {
                            serial.BaudRate =
                                baudRate;
                        }
                        // Framing is fixed at 8 data bits, no parity and one stop bit, whatever
                        // the rest of Velocidad says.
                        serial.Parity =
                            Parity.None;
                        serial.DataBits =
                            8;
                        serial.StopBits =
                            StopBits.One;
                        serial.RtsEnable =
                            true;

                        // Open throws if the port cannot be opened, and the outer catch reports
                        // it.
                        serial.Open();

                        // Without a check, an opened port counts as success with no exchange with
                        // the device.
                        if (checkDevice == false)
                        {
                            ret =
                                "OK|FUNCIONANDO.";
                            return ret;
                        }

                        //Check Port
                        string[] sendcommand =
                            WriteHex("1BEC").Split('|');
                        // If the probe bytes cannot be written, the write error text is passed up;
                        // the caller's finally closes the port.
                        if (sendcommand[0] == "NO")
                        {
                            ret =
                                "NO|" + sendcommand[1];
                            return ret;
                        }

                        //Wait for data
                        Thread.Sleep(400);
                        // Mono's ReadExisting waits for a byte when none has come; .NET returns "" at once.
                        string response =
                            serial.BytesToRead > 0 ? serial.ReadExisting() : "";
                        // Only the first received character is examined; anything else read is
                        // discarded.
                        if (response.Equals("") == false)
                        {
                            if (response.Substring(0, 1).Equals("F") == true)
                            {
                                ret =
                                    "OK|FUNCIONANDO.";
                                return ret;
                            }
                            else
                            {
                                // The port is closed here so a failed check does not leave it open
                                // for the next attempt.
                                serial.Close();
                                ret =
                                    "NO|EL DISPOSITIVO NO RESPONDE, POR FAVOR VERIFIFQUE.";
                                return ret;
                            }
                        }
                        else
                        {   //Fail verif
                            serial.Close();
                            // With no reply at all, upgrade mode reports the device as not found,
                            // while normal mode reports it as not responding.
                            if (isUpgrade == true)
                            {
                                ret =
                                    "NO|DISPOSITIVO NO ENCONTRADO, POR FAVOR ENCIENDALO NUEVAMENTE.";
                                return ret;
                            }
                            else
                            {
                                ret =
                                    "NO|EL DISPOSITIVO NO RESPONDE, POR FAVOR VERIFIFQUE.";
                                return ret;
                            }
                        }
                    }
                    else
                    {
                        // The port name is not among the ports the system currently lists.
                        ret =
                            "NO|DISPOSITIVO NO ENCONTRADO, POR FAVOR ENCIENDALO NUEVAMENTE.";
                        return ret;
                    }
                }
                else
                {
                    ret =
                        "NO|EL DISPOSITIVO NO FUNCIONA, POR FAVOR VERIFIFQUE.";
                    return ret;
                }
            }
            catch (Exception ex)
            {
                // The whole exception text is returned, so a caller that splits on '|' keeps only
                // the part before any '|' it contains.
                return
                    "NO|" + ex.ToString();
            }
        }
        
        /// <summary>
        /// Writes msg as characters through SerialPort.Write(string), which encodes with the port's
        /// Encoding (ASCII by default, so non-ASCII characters are replaced). If the port is null
        /// or closed, the exception becomes a "NO|" result.
        /// </summary>
        public string WriteString(string msg)
        {
            try
            {
                //Write string.
                serial.Write(msg);
                return
                    "OK|MENSAJE ESCRITO";
            }
            catch (Exception ex)
            {
                return
                    "NO|" + ex.ToString();
            }
        }

        /// <summary>
        /// Converts a hex string to bytes with HexToByte and writes them in one call; a bad hex
        /// string or a port error comes back as "NO|reason" instead of throwing.
        /// </summary>
        private string WriteHex(string msg)
        {
            try
            {
                //Write string.
                byte[] strHex =
                    HexToByte(msg);

                serial.Write(strHex, 
                             0, 
                             strHex.Length);
                return
                    "OK|HEXADECIMAL ESCRITO";
            }
            catch (Exception ex)
            {
                return
                    "NO|" + ex.ToString();
            }
        }

        /// <summary>
        /// Pairs of hex digits become bytes after spaces are removed, e.g. "A0 1F" becomes {0xA0,
        /// 0x1F}.
        /// </summary>
        private byte[] HexToByte(string msg)
        {
            try
            {
                //Remove any spaces.
                msg = 
                    msg.Replace(" ", "");

                // An odd digit count leaves a single last character, so Substring(i, 2) throws and
                // the exception is rethrown below.
                byte[] comBuffer =
                    new byte[msg.Length / 2];

                //Loop through the length of the provided string.
                for (int i = 0; i < msg.Length; i += 2)
                {
                    //Convert each set of 2 characters to a byte and add to the array.
                    comBuffer[i / 2] = 
                        Convert.ToByte(msg.Substring(i,
                                                     2), 
                                       16);
                }

                //Return the converted values.
                return
                    comBuffer;
            }
            catch (Exception ex)
            {
                // The rethrown exception carries the original text; WriteHex catches it and
                // returns it as a "NO|" result.
                throw new Exception(
                    ex.ToString());
            }
        }

        /// <summary>
        /// Splits msg into text and byte segments, where each byte run is written as "0x" followed
        /// by hex digit pairs and closed by "h". For example, "AB0x1B40hCD" gives txt "AB", int
        /// "1B", int "40", txt "CD"; hexCount = 2 + 2 + 2 = 6, and 34 spaces of padding follow.
        /// </summary>
        private string ParseMessage(string strWhich,
                                    string msg)
        {
            ArrayList arrSource =
                new ArrayList();
            bool isParseOK =
                true;
            int msgLength = 
                0;
            int hexCount = 
                0;
            try
            {
                #region Message verification
                // An empty message is rejected; a null one throws, and the catch turns that into a
                // "NO|" result.
                if (msg.Equals("") == true)
                {
                    return 
                        "NO|EL MENSAJE NO DEBE ESTAR EN BLANCO.";
                }
                #endregion

                string srcMsg =
                    msg;
                // Only the first "0x" is located here; iEnd is the first "h" after it, and later
                // runs are handled in the loop below.
                int iHex =
                    srcMsg.IndexOf("0x");
                int iEnd =
                    srcMsg.IndexOf("h",
                                   iHex + 2);

                arrSource.Clear();

                if (iHex >= 0)
                {
                    if (iEnd > iHex)
                    {
                        // The text before the first run is stored even when it is empty (a message
                        // starting with "0x").
                        arrSource.Add(new object[] { 
                            "txt", 
                            srcMsg.Substring(0,
                                             iHex) 
                        });
                        // hexCount counts display characters: one per text character and one per
                        // hex byte.
                        hexCount =
                            iHex;
                        int i = iHex + 2;
                        // Digits are taken two at a time up to the "h". With an odd count the last
                        // pair includes the "h", and the later WriteHex call fails on it.
                        while (i < iEnd)
                        {
                            arrSource.Add(new object[] { 
                                "int", 
                                srcMsg.Substring(i,
                                                 2) 
                            });
                            hexCount++;
                            i = i + 2;
                        }
                        
                        int iHex2 =
                            srcMsg.IndexOf("0x",
                                           iEnd + 1);

                        // No further run: everything after the "h" is trailing text.
                        if (iHex2 == -1)
                        {
                            arrSource.Add(new object[] { 
                                "txt", 
                                srcMsg.Substring(iEnd + 1) 
                            });
                            hexCount += 
                                srcMsg.Substring(iEnd + 1).Length;
                        }
                        else
                        {
                            // The text between this run's "h" and the next "0x" is stored as its
                            // own segment.
                            arrSource.Add(new object[] { 
                                "txt", 
                                srcMsg.Substring(iEnd + 1,
                                                 iHex2 - iEnd - 1) 
                            });
                            hexCount += 
                                srcMsg.Substring(iEnd + 1, 
                                                 iHex2 - iEnd - 1).Length;

                            // srcMsg is cut so that the next "0x" sits at index 0; from here on
                            // every index is relative to the shortened string.
                            srcMsg = 
                                msg.Substring(iHex2);

                            iHex = 
                                0;
                            iEnd = 
                                srcMsg.IndexOf("h", 
                                               iHex);
                            
                            // Each pass handles one run and its following text, and the loop ends
                            // when no further "0x" is found.
                            while (iHex >= 0)
                            {
                                if (iEnd > iHex)
                                {
                                    i = 
                                        iHex + 2;

                                    while (i < iEnd)
                                    {
                                        arrSource.Add(new object[] { 
                                            "int", 
                                            srcMsg.Substring(i, 
                                                             2) 
                                        });
                                        hexCount++;
                                        
                                        i = i + 2;
                                    }
                                    
                                    iHex2 =
                                        srcMsg.IndexOf("0x",
                                                       iEnd + 1);

                                    if (iHex2 == -1)
                                    {
                                        arrSource.Add(new object[] { 
                                            "txt", 
                                            srcMsg.Substring(iEnd + 1) 
                                        });

                                        hexCount += 
                                            srcMsg.Substring(iEnd + 1).Length;

                                        iHex = -1;
                                    }
                                    else
                                    {
                                        arrSource.Add(new object[] { 
                                            "txt", 
                                            srcMsg.Substring(iEnd + 1, 
                                                             iHex2 - iEnd - 1) 
                                        });
                                        hexCount += 
                                            srcMsg.Substring(iEnd + 1,
                                                             iHex2 - iEnd - 1).Length;

                                        srcMsg = 
                                            srcMsg.Substring(iHex2);
                                        iHex =
                                            0;
                                        iEnd = 
                                            srcMsg.IndexOf("h", 
                                                           iHex);
                                    }
                                }
                                else
                                {
                                    // A later "0x" with no closing "h" stops parsing and fails the
                                    // whole message.
                                    isParseOK = 
                                        false;

                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // The first "0x" has no closing "h" after it.
                        isParseOK = 
                            false;
                    }
                }
                else
                {
                    // A message with no "0x" is sent as one text segment.
                    arrSource.Add(new object[] { 
                        "txt", 
                        srcMsg 
                    });
                    hexCount = 
                        srcMsg.Length;
                }

                if (isParseOK == true)
                {
                    //Check length, 
                    //Copy parsed data to send array
                    msgLength = 
                        cantCaracter;

                    // Padding makes the display characters total exactly cantCaracter; e.g. 6
                    // counted characters get 34 spaces.
                    if (hexCount <= msgLength)
                    {
                        arrSource.Add(new object[] { 
                            "txt", 
                            new string(' ', 
                                       msgLength - hexCount) 
                        });

                        // arrSendToVFD is replaced only on success, so a failed parse leaves the
                        // previous segments in place.
                        arrSendToVFD = 
                            new ArrayList(arrSource);

                        return
                            "OK|MENSAJE CONVERTIDO.";
                    }

                    // The limit is reported using the current cantCaracter value.
                    return 
                        "NO|LA CADENA SUPERA LA LONGITUD MAXIMA (" + 
                        msgLength + 
                        " CARACTERES).";
                }

                return
                    "NO|NO ES POSIBLE CONVERTIR EL MENSAJE PARA EL VFD.";
            }
            catch (Exception ex)
            {
                return
                    "NO|" + ex.ToString();
            }
        }

        /// <summary>
        /// Opens and probes the port, then writes the clear command bytes. On success it returns
        /// WriteHex's own result ("OK|HEXADECIMAL ESCRITO"), not a clear-specific message.
        /// </summary>
        public string limpiarPantallaDisplay(string Velocidad, string Dispositivo)
        {
            try
            {
                string[] portCheck = 
                    MyOpen(false, true, Velocidad, Dispositivo).Split('|');

                if(portCheck[0] == "OK")
                {
                    string limpiar=WriteHex("1BEB");
                    return limpiar;
                }
                else
                {
                    return
                        "NO|" + portCheck[1];
                }
            }
            catch (Exception ex)
            {
                return 
                    "NO|" + ex.Message;
            }
            finally
            {
                // The port is closed on every path, including after a failed MyOpen.
                if (serial != null)
                    serial.Close();
            }
        }

        /// <summary>
        /// Opens and probes the port, parses MensajeVFD, then writes each segment of arrSendToVFD
        /// in order. It stops at the first failed write and returns that write's reason.
        /// </summary>
        public string enviarMensajeDisplay(string Velocidad, string Dispositivo, string MensajeVFD)
        {
            try
            {
                //Open port if closed 
                string[] portCheck = 
                    MyOpen(false, true, Velocidad, Dispositivo).Split('|');
                // Parsing runs even when opening failed; when both fail, only the port error is
                // reported.
                string[] strVFDdata =
                    ParseMessage("3", MensajeVFD).Split('|');
                string ret =
                    "NO|MENSAJE NO ENVIADO A DISPLAY.";

                if (portCheck[0] == "OK" && strVFDdata[0] == "OK")
                {
                    //Send data to VFD
                    for (int i = 0; i < arrSendToVFD.Count; i++)
                    {
                        // Segments whose kind is neither "txt" nor "int" are skipped.
                        object[] obj = (object[])arrSendToVFD[i];
                        string prefix = 
                            (string)obj[0];

                        if (prefix.Equals("txt") == true)
                        {
                            string[] sendcommand =
                                WriteString((string)obj[1]).Split('|');
                            if (sendcommand[0] == "NO")
                            {
                                ret = 
                                    sendcommand[0] + 
                                    "|" + 
                                    sendcommand[1];

                                return
                                    ret;
                            }
                        }
                        else if (prefix.Equals("int") == true)
                        {
                            string[] sendcommand =
                                WriteHex((string)obj[1]).Split('|');
                            if (sendcommand[0] == "NO")
                            {
                                ret = 
                                    sendcommand[0] + 
                                    "|" + 
                                    sendcommand[1];

                                return
                                    ret;
                            }
                        }
                    }

                    ret = 
                        "OK|MENSAJE ENVIADO";

                    return 
                        ret;
                }
                else if (portCheck[0] == "NO")
                {
                    // Only the part of the reason before its first '|' survives the earlier split.
                    ret =
                        "NO|" + 
                        portCheck[1];
                    return 
                        ret;
                }
                else if (strVFDdata[0] == "NO")
                {
                    ret =
                        "NO|" + 
                        strVFDdata[1];
                    return 
                        ret;
                }

                return
                    ret;
            }
            catch (Exception ex)
            {
                return 
                    "NO|" + ex.Message;
            }
            finally
            {
                // The port is closed here whether sending succeeded or failed partway.
                if (serial != null)
                    serial.Close();
            }          
        }

        /// <summary>
        /// Records in deviceFound whether COMDisplay exactly matches a listed port name (the match
        /// is case-sensitive). It returns "OK" whether or not a match was found, so presence shows
        /// only through deviceFound and MyOpen's later check.
        /// </summary>
        public string verificarDisplayVFD(string COMDisplay)
        {
            try
            {
                //Get all com ports in computer.
                ports = 
                    SerialPort.GetPortNames();

                foreach (string portn in ports)
                {
                    if (portn == COMDisplay)
                    {
                        deviceFound = true;
                    }
                }

                return "OK|INICIO CORRECTO DE DISPLAY.";
            }
            catch (Exception ex)
            {
                return 
                    "NO|" + ex.Message;
            }
        }

        /// <summary>
        /// Expects "port|rate¥action¥message", e.g. "COM3|9600,N,8,1¥LIMPIAR¥" clears the display
        /// on COM3 at 9600 baud. This method has no try/catch, so a null argument throws out of it.
        /// </summary>
        public string mensajeDisplayVFD(string datosVFD)
        {
            // A '¥' inside the message ends it there, because only the third field is used and any
            // later fields are ignored.
            string[] DatosRecibidosVFD = datosVFD.Split('¥');
            
            if (DatosRecibidosVFD.Length >= 3)
            {
                string Accion = DatosRecibidosVFD[1];
                string MensajeVFD = DatosRecibidosVFD[2];

                string[] arrDblSplit = 
                    DatosRecibidosVFD[0].Split('|');
                string puerto = "";
                string veloc = "";

                // The first field needs at least the port name and the rate, separated by '|'.
                if (arrDblSplit.Length > 1)
                {
                    puerto = arrDblSplit[0];
                    veloc = arrDblSplit[1];

                    string[] puertoDisp =
                        verificarDisplayVFD(puerto).Split('|');

                    if (puertoDisp[0] == "OK")
                    {
                        // Only the exact action "LIMPIAR" clears the display; any other action
                        // sends MensajeVFD.
                        if (Accion == "LIMPIAR")
                        {
                            string _retorno = 
                                limpiarPantallaDisplay(veloc, puerto);
                            return _retorno;
                        }
                        else
                        {
                            string _retorno = 
                                enviarMensajeDisplay(veloc, puerto, MensajeVFD);
                            return _retorno;
                        }
                    }
                    else
                    {
                        return
                            "NO|NO SE ENCUENTRA EL DISPOSITIVO.";
                    }
                }
                else
                {
                    return
                        "NO|LA CONFIGURACION DE DISPOSITIVO NO CUENTA CON LA CADENA CORRECTA.";
                }
            }
            else
            {
                return
                    "NO|LOS DATOS NO CUENTAN CON LA CADENA CORRECTA.";
            }
        }
    }
}
