/*
 * Runs each KPePauto call against an in-process app server on a loopback port and checks what
 * comes back, including how null and DBNull inputs reach the server and how failures surface as
 * COMException. xUnit builds a new instance per test, so the constructor opens a fresh host and
 * Dispose aborts it, while Cliente adds the login that jobs need. The server's record lists are
 * static and outlive each host, so each provider that gets records is filled by one test only,
 * which keeps the counts exact. Two tests swap or restart the host mid-test to check timeouts and
 * reconnection.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using AppServer;
using KPePautoBD;
using KPePautoBD.ServiceReference;
using Xunit;

// ActualizarSalidas is read from the console, which the tests share.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KPePautoBD.Tests
{
    /// <summary>
    /// Each test opens the app server's stand-in on a free loopback port and uses KPePauto as a
    /// client does: Set_Appserver, ProgramLogin, then the job.
    /// </summary>
    public class KPePautoTests : IDisposable
    {
        readonly int puerto;
        ServiceHost host;
        object owner = null;

        public KPePautoTests()
        {
            // Port 0 lets the system pick a free loopback port, and the listener is stopped at
            // once so the host can bind that same number.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = ServidorKPePauto.Abrir(puerto);
        }

        public void Dispose()
        {
            host.Abort();
        }

        /// <summary>
        /// Connected but not logged in: the server rejects every job except ProgramLogin and
        /// BuscarFechaServidor until a login sets the session's user.
        /// </summary>
        KPePauto Conectado()
        {
            KPePauto cliente = new KPePauto();
            cliente.Set_Appserver("localhost", puerto.ToString());
            return cliente;
        }

        KPePauto Cliente()
        {
            KPePauto cliente = Conectado();
            object salida;
            string error;
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
            return cliente;
        }

        [Fact]
        public void UnaLlamadaAntesDeSetAppserverFallaComoCOMException()
        {
            KPePauto cliente = new KPePauto();
            object salida;
            string error;
            Assert.Throws<COMException>(() => cliente.ProgramLogin(new object[] { "u", "p" }, out salida, out error));
        }

        [Fact]
        public void ProgramLogin()
        {
            KPePauto cliente = Conectado();
            object salida;
            string error;
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
            // A good login comes back with the user name as its only element, while an empty
            // password gives 1 and a non-empty error text.
            Assert.Equal(new object[] { "ana" }, salida);
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "ana", "" }, out salida, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void ApplyUpdatesGetRecordsYGetProviderNames()
        {
            KPePauto cliente = Cliente();
            int errores;
            Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("clientes", new object[] { 1, "Ana" }, 0, out errores, ref owner));
            cliente.AS_ApplyUpdates("clientes", new object[] { 2, "Luis" }, 0, out errores, ref owner);

            object parametros = DBNull.Value;
            int recs;
            // Count -1 makes the server take every record, here the two deltas in the order
            // applied. CommandText is null and Params is DBNull, yet OwnerData comes back as { "",
            // { "" } }, which the server builds from { CommandText, Params }. So the client sent
            // an empty string and a one-element array, and Params returns by ref as "".
            object datos = cliente.AS_GetRecords("clientes", -1, out recs, 0, null, ref parametros, ref owner);
            Assert.Equal(2, recs);
            Assert.Equal(new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } }, datos);
            Assert.Equal(new object[] { "", new object[] { "" } }, owner);
            Assert.Equal("", parametros);

            // The test uses Contains, not Equal, because the name list holds every provider that
            // any test has filled.
            Assert.Contains("clientes", (object[])cliente.AS_GetProviderNames());
        }

        [Fact]
        public void DataRequestGetParamsYRowRequest()
        {
            KPePauto cliente = Cliente();
            Assert.Equal(new object[] { "" }, cliente.AS_DataRequest("pedidos", DBNull.Value));
            int errores;
            cliente.AS_ApplyUpdates("pedidos", new object[] { 7 }, 0, out errores, ref owner);
            // AS_GetParams on this server returns the provider's record count, which is one from
            // the update just above.
            Assert.Equal(1, cliente.AS_GetParams("pedidos", ref owner));
            Assert.Equal(new object[] { 7, "fila" }, cliente.AS_RowRequest("pedidos", new object[] { 7, "fila" }, 0, ref owner));
        }

        [Fact]
        public void AS_ExecuteYSuFallaConElTextoDelServidor()
        {
            KPePauto cliente = Cliente();
            object parametros = "";
            cliente.AS_Execute("pedidos", "borrar", ref parametros, ref owner);
            Assert.Equal("borrar", owner);
            // An empty CommandText makes the server raise a fault, and the client rethrows it as a
            // COMException that keeps the server's text.
            COMException ex = Assert.Throws<COMException>(() => cliente.AS_Execute("pedidos", "", ref parametros, ref owner));
            Assert.Contains("no hay comando", ex.Message);
        }

        [Fact]
        public void Generic()
        {
            KPePauto cliente = Cliente();
            object salida;
            // The server echoes its input and returns its length, and DBNull.Value arrives as { ""
            // }, so the result is 1.
            Assert.Equal(1, cliente.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            DateTime fecha = Cliente().BuscarFechaServidor();
            Assert.InRange(fecha, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void AsignaEmpresaSeVeEnBuscarPathProgramaArreglo()
        {
            KPePauto cliente = Cliente();
            cliente.AsignaEmpresa(new object[] { "EMP01" });
            object rutas;
            // The company stays on the server session, so the first path is built as
            // /EMP01/NOMINA?tipusua=A&codusua=ana&p=1, with one path per program in order.
            cliente.BuscarPathProgramaArreglo(new object[] { "NOMINA", "CONTAB" }, "p=1", "A", "ana", out rutas);
            Assert.Equal(2, ((object[])rutas).Length);
            Assert.Contains("EMP01", (string)((object[])rutas)[0]);
            Assert.Contains("CONTAB", (string)((object[])rutas)[1]);
        }

        [Fact]
        public void GenerarRMT()
        {
            Assert.Equal(3, Cliente().GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void ActualizarSalidas()
        {
            KPePauto cliente = Cliente();
            TextWriter consola = Console.Out;
            StringWriter salida = new StringWriter();
            // Console.SetOut is process-wide and the server runs in this process, so its
            // ActualizarSalidas line lands in salida; the finally restores the console even if the
            // call throws.
            Console.SetOut(salida);
            try
            {
                cliente.ActualizarSalidas("NOM001");
            }
            finally
            {
                Console.SetOut(consola);
            }
            Assert.Contains("ana", salida.ToString());
            Assert.Contains("NOM001", salida.ToString());
        }

        [Fact]
        public void EjecutarSQL()
        {
            object salida;
            string error;
            Assert.Equal(0, Cliente().EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new object[] { "SELECT 1" }, salida);
        }

        /// <summary>
        /// The stand-in, but AS_ApplyUpdates and EjecutarSQL answer only after the client has timed
        /// out, once the work is done.
        /// </summary>
        public class ServidorLento : ServidorKPePauto, IKPePautoWCF
        {
            public static int Sentencias;

            /// <summary>
            /// Redeclaring IKPePautoWCF lets these two explicit members take over the interface for
            /// this class, while every other operation maps to the inherited public method. The
            /// call inside goes to that public method, so the work is done first and only then does
            /// the sleep run past the client's one-second timeout.
            /// </summary>
            object IKPePautoWCF.AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
            {
                object res = AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                Thread.Sleep(2000);
                return res;
            }

            int IKPePautoWCF.EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
            {
                Interlocked.Increment(ref Sentencias);
                int res = EjecutarSQL(pDataIN, out pDataOUT, out pStError);
                Thread.Sleep(2000);
                return res;
            }
        }

        static KPePauto Impaciente(KPePauto cliente)
        {
            // Takes the channel held in the client's private field com and cuts its operation
            // timeout to one second, under the two seconds that ServidorLento sleeps.
            object com = typeof(KPePauto).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cliente);
            ((IContextChannel)com).OperationTimeout = TimeSpan.FromSeconds(1);
            return cliente;
        }

        [Fact]
        public void UnTimeoutTrasAplicarOEjecutarNoLoRepite()
        {
            host.Abort();
            host = ServidorKPePauto.Abrir(puerto, typeof(ServidorLento));
            KPePauto cliente = Impaciente(Cliente());

            int errores;
            COMException ex = Assert.Throws<COMException>(() => cliente.AS_ApplyUpdates("lento", new object[] { 1 }, 0, out errores, ref owner));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
            object parametros = "";
            int recs;
            // One record means the update that timed out was applied once and not sent again,
            // since a resend would make it two.
            cliente.AS_GetRecords("lento", -1, out recs, 0, "", ref parametros, ref owner);
            Assert.Equal(1, recs);

            object salida;
            string error;
            // Impaciente runs again so the short timeout is set on whatever channel com holds
            // after the earlier failure; Sentencias staying at 1 shows the statement was not
            // repeated.
            Assert.Throws<COMException>(() => Impaciente(cliente).EjecutarSQL(new object[] { "INSERT" }, out salida, out error));
            Assert.Equal(1, ServidorLento.Sentencias);
        }

        [Fact]
        public void UnaLlamadaTrasDisposeFallaComoCOMException()
        {
            KPePauto cliente = Cliente();
            cliente.Dispose();
            Assert.Throws<COMException>(() => cliente.GenerarRMT(new object[] { 1 }));
        }

        [Fact]
        public void UnaLlamadaAntesDeProgramLoginFallaComoCOMException()
        {
            Assert.Throws<COMException>(() => Conectado().GenerarRMT(new object[] { 1 }));
        }

        [Fact]
        public void TrasReiniciarElServidorGetRecordsReconectaEjecutarSQLReconectaSinRepetirYGetProviderNamesNo()
        {
            KPePauto registros = Cliente(), sql = Cliente(), nombres = Cliente();
            host.Abort();
            // Restarting the host drops the three sessions opened above, and each new session
            // starts with usuario null.
            host = ServidorKPePauto.Abrir(puerto);

            object parametros = "";
            int recs;
            // This returns zero records because no test fills provider vacio, and passing
            // ValidaSesion on the new host shows the client reconnected and logged in again.
            registros.AS_GetRecords("vacio", -1, out recs, 0, "", ref parametros, ref owner);
            Assert.Equal(0, recs);
            object salida;
            string error;
            // Mono reports the dropped session as a timeout, after which the statement is not sent again.
            Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(0, sql.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            // AS_GetProviderNames does not reconnect, so the dropped session surfaces with the
            // timeout text.
            COMException ex = Assert.Throws<COMException>(() => nombres.AS_GetProviderNames());
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
        }
    }
}
