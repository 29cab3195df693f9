/*
 * Starts the hub script as a child process on a free loopback port, collects its output lines in a
 * shared list, and drives a ConexionHUB with fixed settings against it. Tests check three things:
 * the service's return strings and fields, the lines the hub prints (HUB, CONNECT, INVOKE, ABORT),
 * and the text in the event log files. The hub is steered through HTTP posts to its control path.
 * Each wait polls a condition for about ten seconds before asserting it. xUnit builds a new
 * instance per test, so every test starts its own hub, and Dispose kills it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace MyActiveX.Tests
{
    /// <summary>Job 18: the service's hub connection, against the hub stand-in (stubs/hub/hub.py) started here.</summary>
    public class HubTests : IDisposable
    {
        /// <summary>
        /// Output lines from the hub, added by the output handler on another thread; every read and
        /// write locks this list.
        /// </summary>
        readonly List<string> hub = new List<string>();
        readonly Process server;
        readonly string url;

        public HubTests()
        {
            // Binding port 0 lets the OS choose a free port, which is read back and then released
            // for the hub to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            url = $"http://127.0.0.1:{port}/";
            // Walks up one parent folder at a time from the test binary's folder until the hub
            // script is found.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs/hub/hub.py"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            // The hub gets the port and the same hub name the service is configured with; stdout
            // is redirected so its lines can be captured.
            server = Process.Start(new ProcessStartInfo("python3", $"{dir}/stubs/hub/hub.py {port} ventasHub")
                { UseShellExecute = false, RedirectStandardOutput = true });
            // A null Data marks the end of the stream and is skipped.
            server.OutputDataReceived += (s, e) => { if (e.Data != null) lock (hub) hub.Add(e.Data); };
            server.BeginOutputReadLine();
            // Blocks until the hub prints a line starting with "HUB ", so connections made by a
            // test find it ready.
            Esperar(() => Hub().Any(l => l.StartsWith("HUB ")));
        }

        public void Dispose() { server.Kill(); }

        /// <summary>
        /// Copies under the lock, so callers can enumerate while the handler keeps adding.
        /// </summary>
        string[] Hub() { lock (hub) return hub.ToArray(); }

        static void Esperar(Func<bool> condicion)
        {
            // Polls up to 100 times, 100 ms apart (about ten seconds); the assert checks the
            // condition again, so a timeout fails the test.
            for (int i = 0; i < 100 && !condicion(); i++) Thread.Sleep(100);
            Assert.True(condicion());
        }

        /// <summary>
        /// MONO_EVENTLOG_TYPE is expected to start with "local:"; the rest is the log root, and all
        /// .log files in its Application folder are joined into one string.
        /// </summary>
        static string EventLog() => string.Join("\n", Directory.GetFiles(
            Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE").Substring("local:".Length) + "/Application", "*.log").Select(File.ReadAllText));

        void Control(string metodo, string texto = "")
        {
            // Posts the text to the hub at control/ plus the method name; the tests use
            // solicitarIdServicioWIN and imprimirDatosHUB.
            using (var web = new WebClient()) web.UploadString(url + "control/" + metodo, texto);
        }

        /// <summary>
        /// The hub's INVOKE lines echo these values back: "10", "20" and the loopback IP.
        /// </summary>
        ConexionHUB Servicio() => new ConexionHUB { ServerURL = url, NombreHUB = "ventasHub", IdNegocios = "10", IdEmpresas = "20", IpEquipoInternet = "127.0.0.1" };

        [Fact]
        public void ServiceRegistersTakesItsIdAnswersAndLogs()
        {
            var servicio = Servicio();
            Assert.Equal("OK|Conexion establecida con el servidor", servicio.conectarHubVentas());
            // The id arrives after the connection is made, so the test polls for it.
            Esperar(() => servicio.IdServicioWIN.StartsWith("WIN-"));
            // The first registration carries an empty fourth argument.
            Esperar(() => Hub().Contains("INVOKE conectarServicioWindows [\"10\", \"20\", \"127.0.0.1\", \"\"]"));
            Control("solicitarIdServicioWIN");
            // Once the hub asks for the id, the service sends it as the fourth argument.
            Esperar(() => Hub().Contains($"INVOKE enviarDatosServicioWindows [\"10\", \"20\", \"127.0.0.1\", \"{servicio.IdServicioWIN}\"]"));
            string texto = "Imprimir ticket " + Guid.NewGuid();
            Control("imprimirDatosHUB", texto);
            // The GUID makes the text unique, so an older log entry cannot satisfy the check.
            Esperar(() => EventLog().Contains(texto));
            Assert.Contains("Estado Conexion: Connected -- Id: ", EventLog());
            servicio.DesconectarHubVentas();
        }

        [Fact]
        public void DisconnectedServiceStaysDown()
        {
            var servicio = Servicio();
            servicio.conectarHubVentas();
            servicio.DesconectarHubVentas();
            Thread.Sleep(1500);
            Assert.Equal("N", servicio.CONECTADO);
            // A single CONNECT after the 1.5 s pause shows the disconnect was not followed by a
            // reconnection.
            Assert.Single(Hub(), l => l.StartsWith("CONNECT"));
            Assert.Contains("Estado Conexion: Disconnected -- Id: ", EventLog());
        }

        [Fact]
        public void ConfigChangeWhileConnectedConnectsAgain()
        {
            var servicio = Servicio();
            // With cambioConfig set to "S", the second IniciaConexion on a live connection
            // replaces it.
            servicio.cambioConfig = "S";
            servicio.IniciaConexion();
            Assert.Equal("S", servicio.CONECTADO);
            servicio.IniciaConexion();
            Assert.Equal("S", servicio.CONECTADO);
            // Only the old connection is stopped; the one that replaced it stays. The hub's output is read
            // as it comes, so the test waits for it and then a while longer for any further connection.
            Esperar(() => Hub().Count(l => l.StartsWith("CONNECT")) >= 2 && Hub().Any(l => l.StartsWith("ABORT")));
            Thread.Sleep(1500);
            Assert.Equal(2, Hub().Count(l => l.StartsWith("CONNECT")));
            Assert.Single(Hub(), l => l.StartsWith("ABORT"));
            servicio.DesconectarHubVentas();
        }

        [Fact]
        public async Task MissingSettingsAndMissingServerAreReported()
        {
            var servicio = Servicio();
            servicio.IdEmpresas = "";
            // An empty IdEmpresas gives the NO result for missing parameters.
            Assert.Equal("NO|No estan definidos los parametros de conexion al HUB", servicio.conectarHubVentas());
            // With RECONECTAR "SI" the call comes back, and the failed start is tried again later.
            servicio = Servicio();
            // Nothing is expected to listen on loopback port 1, so the first start fails.
            servicio.ServerURL = "http://127.0.0.1:1/";
            var intento = Task.Run(() => servicio.conectarHubVentas());
            // The call runs on the thread pool with a 15 s limit; volvio is false if it has not
            // returned by then.
            bool volvio = await Task.WhenAny(intento, Task.Delay(15000)) == intento;
            // The URL is restored before asserting, so the later retry can reach the hub, which
            // the final wait depends on.
            servicio.ServerURL = url;
            try
            {
                Assert.True(volvio);
                Assert.Equal("NO|No es posible conectar al servidor", await intento);
                Esperar(() => servicio.CONECTADO == "S");
            }
            finally { servicio.DesconectarHubVentas(); }
        }
    }
}
