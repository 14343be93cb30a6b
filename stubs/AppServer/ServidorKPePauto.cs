// Stand-in: the app server that KPePauto talks to over IKPePautoWCF. The real one is a data server
// far larger than this library and can't be had; this one computes each answer from the call's
// arguments and its own state (the session's user and company, one in-memory list of records per
// provider) so that the library's code runs. It runs no SQL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KPePautoBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKPePauto : IKPePautoWCF
    {
        // Shared by all sessions: provider name -> records.
        static readonly Dictionary<string, List<object>> proveedores = new Dictionary<string, List<object>>();

        string usuario;
        string empresa = "";

        /// <summary>
        /// Opens the service at net.tcp://localhost:{puerto}/IKPePautoWCF; servicio, when given, is
        /// a subclass to serve in its place.
        /// </summary>
        public static ServiceHost Abrir(int puerto, Type servicio = null)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
            ServiceHost host = new ServiceHost(servicio ?? typeof(ServidorKPePauto));
            SerializadorArreglos.Aplicar(host.AddServiceEndpoint(typeof(IKPePautoWCF), binding,
                "net.tcp://localhost:" + puerto + "/IKPePautoWCF"));
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8741;
            Abrir(puerto);
            Console.WriteLine("Servidor de aplicaciones escuchando en net.tcp://localhost:" + puerto + "/IKPePautoWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        void ValidaSesion()
        {
            if (usuario == null)
                throw new FaultException("No hay sesion: llame ProgramLogin primero");
        }

        static List<object> Registros(string ProviderName)
        {
            List<object> registros;
            if (!proveedores.TryGetValue(ProviderName, out registros))
                proveedores[ProviderName] = registros = new List<object>();
            return registros;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ValidaSesion();
            lock (proveedores)
                Registros(ProviderName).Add(Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ValidaSesion();
            object[] registros;
            lock (proveedores)
                registros = Registros(ProviderName).Take(Count == -1 ? int.MaxValue : Count).ToArray();
            RecsOut = registros.Length;
            OwnerData = new object[] { CommandText, Params };
            return registros;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ValidaSesion();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            ValidaSesion();
            lock (proveedores)
                return proveedores.Keys.ToArray<object>();
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ValidaSesion();
            lock (proveedores)
                return Registros(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ValidaSesion();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ValidaSesion();
            if (string.IsNullOrEmpty(CommandText))
                throw new FaultException("AS_Execute: no hay comando para el proveedor " + ProviderName);
            OwnerData = CommandText;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usua = pDataIN.Length > 0 ? pDataIN[0] as string : null;
            string clave = pDataIN.Length > 1 ? pDataIN[1] as string : null;
            pDataOUT = new object[0];
            if (string.IsNullOrEmpty(usua) || string.IsNullOrEmpty(clave))
            {
                pStError = "Usuario o clave vacios";
                return 1;
            }
            usuario = usua;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidaSesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidaSesion();
            Console.WriteLine("ActualizarSalidas: usuario " + usuario + ", programa " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidaSesion();
            pDataOUT = pArrPrograma.Select(programa => (object)("/" + empresa + "/" + programa
                + "?tipusua=" + pStTipUsua + "&codusua=" + pStCodUsua + "&" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidaSesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidaSesion();
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidaSesion();
            pDataOUT = new object[0];
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "EjecutarSQL: la sentencia SQL esta vacia";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
