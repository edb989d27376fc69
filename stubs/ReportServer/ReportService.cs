// Stand-in for the remote report service: no database and no reports. It checks the login and
// the provider names, prints and keeps every call it receives, and answers with what it received.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using ReportClient.ServiceReference;

namespace ReportServer
{
    /// <summary>
    /// One instance per session; the session's login is kept in the instance. Mono sends a
    /// FaultException's text only when exception details are included in faults.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ReportService : IReportService
    {
        /// <summary>
        /// One line for each call received, with the operation and its arguments.
        /// </summary>
        public static readonly List<string> Received = new List<string>();
        /// <summary>
        /// How long each call waits once it is recorded; a test sets it to make the client time out.
        /// </summary>
        public static TimeSpan Delay = TimeSpan.Zero;
        static string[] providers = new string[0];
        object[] login;

        /// <summary>
        /// Opens a host of the service at address (net.tcp://host:port/name) for the given providers.
        /// </summary>
        public static ServiceHost Open(string address, params string[] providerNames)
        {
            providers = providerNames;
            var _host = new ServiceHost(typeof(ReportService));
            KnownTypesBehavior.Apply(_host.AddServiceEndpoint(typeof(IReportService), new NetTcpBinding(SecurityMode.None), address).Contract);
            _host.Open();
            return _host;
        }

        static void Main(string[] args)
        {
            Open(args[0], args.Skip(1).ToArray());
            Console.WriteLine("Listening on " + args[0] + " for " + string.Join(", ", providers));
            Thread.Sleep(Timeout.Infinite);
        }

        static string Show(object value)
        {
            return value is object[] _items ? "[" + string.Join(", ", _items.Select(Show)) + "]" : Convert.ToString(value);
        }

        /// <summary>
        /// Records the call, then refuses it when the session has no login or, for a provider call,
        /// when the provider is unknown.
        /// </summary>
        void Receive(string operation, string provider, params object[] args)
        {
            var _line = operation + "(" + string.Join(", ", args.Select(Show)) + ")";
            Console.WriteLine(_line);
            lock (Received)
                Received.Add(_line);
            Thread.Sleep(Delay);
            if (operation != "ProgramLogin" && login == null)
                throw new FaultException("A login is needed before " + operation);
            if (provider != null && !providers.Contains(provider))
                throw new FaultException("Unknown provider: " + provider);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Receive("AS_ApplyUpdates", ProviderName, ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return Delta;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Receive("AS_GetRecords", ProviderName, ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return new object[] { ProviderName, Count, Options, CommandText, Params, OwnerData };
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Receive("AS_DataRequest", ProviderName, ProviderName, Data);
            return new object[] { ProviderName, Data };
        }

        public object AS_GetProviderNames()
        {
            Receive("AS_GetProviderNames", null);
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Receive("AS_GetParams", ProviderName, ProviderName, OwnerData);
            return new object[] { ProviderName, OwnerData };
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Receive("AS_RowRequest", ProviderName, ProviderName, Row, RequestType, OwnerData);
            return new object[] { ProviderName, Row, RequestType, OwnerData };
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Receive("AS_Execute", ProviderName, ProviderName, CommandText, Params, OwnerData);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Receive("ProgramLogin", null, (object)pDataIN);
            pDataOUT = null;
            pStError = "";
            if (pDataIN == null || pDataIN.Length == 0 || pDataIN[0] == null || pDataIN[0].Equals(""))
            {
                pStError = "The user is missing";
                return 1;
            }
            login = pDataIN;
            pDataOUT = pDataIN;
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Receive("Generic", null, (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Receive("BuscarFechaServidor", null);
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Receive("ActualizarSalidas", null, pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Receive("BuscarPathProgramaArreglo", null, pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Receive("GenerarRMT", null, (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Receive("AsignaEmpresa", null, (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Receive("EjecutarSQL", null, (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
