/*
 * Keeps one client connection to a SignalR hub alive and declares the native label-printer
 * functions that the label printing class calls. conectarHubVentas builds a fresh HubConnection
 * from the public settings fields, attaches connection_StateChanged and four hub event
 * subscriptions, then blocks until Start finishes. connection_StateChanged copies the connection
 * state into CONECTADO, announces the service to the hub once connected, and starts a new
 * connection on Disconnected while RECONECTAR is "SI". IniciaConexion and DesconectarHubVentas
 * steer that loop: the first connects, or restarts after a settings change; the second sets
 * RECONECTAR to "NO" before stopping, so no reconnect follows. The two static classes bind the
 * same library functions from two install folders.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNet.SignalR.Client.Hubs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MyActiveX
{
    public class ConexionHUB
    {
        #region "Declaracion de Variables"

        /// <summary>
        /// Four slots, one per hub event subscribed in conectarHubVentas; each connect attempt
        /// overwrites all four.
        /// </summary>
        private Subscription[] _subscription = new Subscription[4];
        /// <summary>
        /// These flags are compared as literal strings: reconnecting is on only when RECONECTAR is
        /// exactly "SI", and CONECTADO is "S" only while the state is Connected and "N" otherwise.
        /// </summary>
        public string RECONECTAR = "SI";
        public string CONECTADO = "N";
        /// <summary>
        /// IniciaConexion reads inicioAPP and cambioConfig; cambioConfig must be "S" for it to
        /// connect or restart.
        /// </summary>
        public int inicioAPP = 0;
        public string cambioConfig = "N";
        /// <summary>
        /// Connection settings; conectarHubVentas will not connect while any of the first five is
        /// empty. IdServicioWIN may be empty and is later filled in by the hub.
        /// </summary>
        public string ServerURL = "";
        public string NombreHUB = "";
        public string IdNegocios = "";
        public string IdEmpresas = "";
        public string IpEquipoInternet = "";
        public string IdServicioWIN = "";
        public string DirArchivo = @"C:\Program Files\JalnotecSistemas\JalnotecVentasServicio";
        public bool versionSO64 = Environment.Is64BitOperatingSystem;
        Ticket ticket = new Ticket();

        /// <summary>
        /// Both are replaced on every conectarHubVentas call, so the event lambdas that read
        /// HubProxy always reach the newest proxy.
        /// </summary>
        private IHubProxy HubProxy { get; set; }
        private HubConnection Connection { get; set; }

        #endregion

        #region "CONECTAR HUB"

        /// <summary>
        /// Runs on the client library's thread for each transition of any connection it was
        /// attached to. Connecting, Reconnecting and Disconnected set CONECTADO to "N"; only
        /// Connected sets "S".
        /// </summary>
        public void connection_StateChanged(StateChange change)
        {
            if (change.NewState == ConnectionState.Connecting)
            {
                CONECTADO = "N";
                escribirTexto("Estado Conexion: " + change.NewState.ToString() + " -- Id: " + IdServicioWIN, "ESTADO");
            }
            else
            {
                if (change.NewState == ConnectionState.Connected)
                {
                    CONECTADO = "S";
                    // Registers this service with the hub using the current IDs; IdServicioWIN may
                    // still be empty on a first connect. The returned task is not awaited, so the
                    // handler does not wait for the server's answer.
                    HubProxy.Invoke("conectarServicioWindows", IdNegocios, IdEmpresas, IpEquipoInternet, IdServicioWIN);
                    escribirTexto("Estado Conexion: " + change.NewState.ToString() + " -- Id: " + IdServicioWIN, "ESTADO");
                }
                else
                {
                    if (change.NewState == ConnectionState.Reconnecting)
                    {
                        CONECTADO = "N";
                        escribirTexto("Estado Conexion: " + change.NewState.ToString() + " -- Id: " + IdServicioWIN, "ESTADO");
                    }
                    else
                    {
                        if (change.NewState == ConnectionState.Disconnected)
                        {
                            // Reconnects only after a full disconnect; the Reconnecting state is
                            // left to the client library's own retries.
                            CONECTADO = "N";
                            escribirTexto("Estado Conexion: " + change.NewState.ToString() + " -- Id: " + IdServicioWIN, "ESTADO");
                            if(RECONECTAR == "SI")
                            {
                                // A start that failed is tried again after a pause on another thread, so an
                                // unreachable server is not retried in a tight loop nested in this handler.
                                if (change.OldState == ConnectionState.Connecting)
                                    Task.Delay(5000).ContinueWith(t => { if (RECONECTAR == "SI") conectarHubVentas(); });
                                else
                                    conectarHubVentas();
                            }                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns "OK|..." or "NO|...", with the text after the bar for display. Each call makes a
        /// new connection rather than restarting the old one, and the calling thread waits until
        /// Start completes or fails.
        /// </summary>
        public string conectarHubVentas()
        {
            string result;
            try
            {
                // IdServicioWIN is not part of this check, so a first connection can start without
                // it.
                if (ServerURL != "" && NombreHUB != "" && IdNegocios != "" && IdEmpresas != "" && IpEquipoInternet != "")
                {    
                    Connection = new HubConnection(ServerURL);
                    HubProxy = Connection.CreateHubProxy(NombreHUB);
                    // The state handler is attached before Start so that this attempt's Connecting
                    // and Connected transitions reach it.
                    Connection.StateChanged += new Action<StateChange>(connection_StateChanged);
                
                    #region "Imprimir"

                    // The proxy and its subscriptions are set up before Start, because the client
                    // library announces only the hubs that exist when the connection starts.
                    _subscription[0] = HubProxy.Subscribe("imprimirDatosHUB");
                    _subscription[0].Received += data =>
                    {
                        // data is the raw argument list of the hub message; only its first
                        // argument is logged, and indexing it throws if the server sends no
                        // arguments.
                        escribirTexto( data[0].ToString(), "LOG");
                    };

                    _subscription[1] = HubProxy.Subscribe("datosServicioWIN");
                    _subscription[1].Received += data =>
                    {
                        // Stores the identity the hub assigns; later Connected announcements and
                        // log lines use it.
                        IdServicioWIN = data[0].ToString();
                    };

                    _subscription[2] = HubProxy.Subscribe("solicitarIdServicioWIN");
                    _subscription[2].Received += data =>
                    {
                        // Answers the hub's request by sending back the current IDs, including the
                        // stored IdServicioWIN.
                        HubProxy.Invoke("enviarDatosServicioWindows", IdNegocios, IdEmpresas, IpEquipoInternet, IdServicioWIN);
                    };

                    _subscription[3] = HubProxy.Subscribe("limpiarTxtServicioWIN");
                    _subscription[3].Received += data =>
                    {
                    };

                    #endregion

                    // Wait rethrows a start failure wrapped in an AggregateException, which the
                    // catch below turns into the NO result.
                    Connection.Start().Wait();
                    result = "OK|Conexion establecida con el servidor";
                }
                else
                {
                    result = "NO|No estan definidos los parametros de conexion al HUB";
                }
            }
            catch (Exception)
            {
                // The exception detail is dropped; only this fixed message reaches the caller.
                result = "NO|No es posible conectar al servidor";
            }

            return result;
        }

        /// <summary>
        /// tipo is not used. Every entry goes to the "JalnotecVentasServicio" event log source.
        /// </summary>
        public void escribirTexto(string dato, string tipo)
        {
            EventLog.WriteEntry("JalnotecVentasServicio", dato);
        }

        #endregion

        #region "ESTADO DE CONEXION - INICIO/CAMBIO CONFIGURACION"

        /// <summary>
        /// Chooses an action from the flags. When not connected, settings have changed and
        /// inicioAPP is 0 or 1, it sets inicioAPP to 1 and connects. When connected and settings
        /// have changed, it restarts. When still not connected in any other case, it only logs.
        /// When connected with no change, it does nothing.
        /// </summary>
        public void IniciaConexion()
        {
            if((inicioAPP == 0 && CONECTADO == "N" && cambioConfig == "S") || 
                (inicioAPP == 1 && CONECTADO == "N" && cambioConfig == "S"))
            {
                inicioAPP = 1;
                // The result string is discarded here; failures show up only through the state
                // handler and the log.
                conectarHubVentas();
            }
            else
            {
                if (cambioConfig == "S" && CONECTADO == "S")
                {
                    try
                    {
                        if (Connection != null)
                        {
                            // RECONECTAR is set to "SI" before Stop, so the Disconnected
                            // handler reconnects using the current settings. That handler
                            // replaces Connection, so the old one is kept to dispose it.
                            HubConnection anterior = Connection;
                            RECONECTAR = "SI";
                            anterior.Stop();
                            anterior.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        escribirTexto("ERROR AL DESCONECTAR - " + ex.Message, "LOG");
                        // Rethrown after logging, so the caller also sees the stop failure.
                        throw;
                    }
                }
                else
                {
                    if (CONECTADO == "N")
                    {
                        escribirTexto("NO HAY ARCHIVO DE CONFIGURACIÓN VALIDO PARA INICIAR CONEXIÓN", "LOG");
                    }
                }                    
            }
        }

        #endregion
        
        #region "DESCONECTAR HUB"

        /// <summary>
        /// Stops the current connection for good. With RECONECTAR set to "NO", the Disconnected
        /// handler does not reconnect, and a pending delayed retry is skipped as well because it
        /// checks the flag again. Errors are logged and rethrown.
        /// </summary>
        public void DesconectarHubVentas()
        {
            try
            {
                if (Connection != null)
                {
                    RECONECTAR = "NO";
                    Connection.Stop();
                    Connection.Dispose();
                }
            }
            catch (Exception ex)
            {
                escribirTexto("ERROR AL DESCONECTAR - " + ex.Message, "LOG");
                throw;
            }
        }
        
        #endregion
    }    

    /// <summary>
    /// Static P/Invoke bindings to the native label-printer library by absolute path. The DLL is
    /// loaded on the first call, so a missing file surfaces as DllNotFoundException at that call.
    /// Strings are marshalled with the default ANSI charset, and each function returns an int
    /// status.
    /// </summary>
    public class TSCLIB_DLL_32Bits
    {
        [DllImport(@"C:\Program Files\JalnotecSistemas\GarneTor\TSCLIB.dll")]
        public static extern int about();

        [DllImport(@"C:\Program Files\JalnotecSistemas\GarneTor\TSCLIB.dll")]
        public static extern int openport(string printername);

        [DllImport(@"C:\Program Files\JalnotecSistemas\GarneTor\TSCLIB.dll")]
        public static extern int barcode(string x, string y, string type, string height, string readable, string rotation, string narrow, string wide, string code);

        [DllImport(@"C:\Program Files\JalnotecSistemas\GarneTor\TSCLIB.dll")]
        public static extern int clearbuffer();

        [DllImport(@"C:\Program Files\JalnotecSistemas\GarneTor\TSCLIB.dll")]
        public static extern int closeport();

        [DllImport(@"C:\Program Files\JalnotecSistemas\GarneTor\TSCLIB.dll")]
        public static extern int downloadpcx(string filename, string image_name);

        [DllImport(@"C:\Program Files\JalnotecSistemas\GarneTor\TSCLIB.dll")]
        public static extern int formfeed();

        [DllImport(@"C:\Program Files\JalnotecSistemas\GarneTor\TSCLIB.dll")]
        public static extern int nobackfeed();

        [DllImport(@"C:\Program Files\JalnotecSistemas\GarneTor\TSCLIB.dll")]
        public static extern int printerfont(string x,string y, string fonttype, string rotation, string xmul, string ymul, string text);

        [DllImport(@"C:\Program Files\JalnotecSistemas\GarneTor\TSCLIB.dll")]
        public static extern int printlabel(string set, string copy);

        [DllImport(@"C:\Program Files\JalnotecSistemas\GarneTor\TSCLIB.dll")]
        public static extern int sendcommand(string printercommand);

        [DllImport(@"C:\Program Files\JalnotecSistemas\GarneTor\TSCLIB.dll")]
        public static extern int setup(string width, string height, string speed, string density, string sensor, string vertical, string offset);

        [DllImport(@"C:\Program Files\JalnotecSistemas\GarneTor\TSCLIB.dll")]
        public static extern int windowsfont(int x, int y, int fontheight, int rotation, int fontstyle, int fontunderline, string szFaceName, string content);
    }

    /// <summary>
    /// ClsImprimirCodBarrasTSC uses this class when Environment.Is64BitOperatingSystem is true,
    /// which reflects the OS rather than the process. Only the seven functions that class calls are
    /// declared here.
    /// </summary>
    public class TSCLIB_DLL_64Bits
    {
        /// <summary>
        /// The same library where a 32-bit installer puts it on 64-bit Windows.
        /// </summary>
        [DllImport(@"C:\Program Files (x86)\JalnotecSistemas\GarneTor\TSCLIB.dll")]
        public static extern int openport(string printername);

        [DllImport(@"C:\Program Files (x86)\JalnotecSistemas\GarneTor\TSCLIB.dll")]
        public static extern int barcode(string x, string y, string type, string height, string readable, string rotation, string narrow, string wide, string code);

        [DllImport(@"C:\Program Files (x86)\JalnotecSistemas\GarneTor\TSCLIB.dll")]
        public static extern int clearbuffer();

        [DllImport(@"C:\Program Files (x86)\JalnotecSistemas\GarneTor\TSCLIB.dll")]
        public static extern int closeport();

        [DllImport(@"C:\Program Files (x86)\JalnotecSistemas\GarneTor\TSCLIB.dll")]
        public static extern int printerfont(string x,string y, string fonttype, string rotation, string xmul, string ymul, string text);

        [DllImport(@"C:\Program Files (x86)\JalnotecSistemas\GarneTor\TSCLIB.dll")]
        public static extern int printlabel(string set, string copy);

        [DllImport(@"C:\Program Files (x86)\JalnotecSistemas\GarneTor\TSCLIB.dll")]
        public static extern int setup(string width, string height, string speed, string density, string sensor, string vertical, string offset);
    }
}
