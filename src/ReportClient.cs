/*
 * Lets COM callers reach a session-based WCF report service: each public method turns COM variants
 * into the service's typed arguments, calls the shared channel in com, and turns failures into
 * COMException. Set_Appserver must run before any other call, because it builds the channel and
 * keeps the server and service values. ProgramLogin keeps its input in g_data_in, so
 * InicializaServer can later rebuild the channel and log in again with the same data. Some methods
 * react to a dropped connection by reconnecting and retrying once; the others only report the
 * error. Dispose closes the channel, or aborts it when it is faulted.
 */
using System;
using KactusDiscovery;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using ReportClient.ServiceReference;



namespace ReportClient
{
    /// <summary>
    /// COM-visible contract with a fixed GUID. Array arguments are typed as Object so COM variants
    /// can pass through; the class casts them to object[] before calling the service.
    /// </summary>
    [ComVisible(true)]
    [Guid("C1E02F2B-BE98-42A6-902C-80D99F7D8ECA")]
    public interface IReportAppServer
    {
        void Set_Appserver(string server, string service);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);

    }

    /// <summary>
    /// AutoDual exposes the class interface for both late-bound and early-bound COM clients, and
    /// the ProgId lets COM callers create the object by name.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("3AE9E5E5-59E6-43D8-B789-625074CBD5A7")]
    [ComVisible(true)]
    [ProgId("KNmRprptBD.KNmRprpt")]
    public class ReportAppServer : IReportAppServer, IAppServer, IDisposable
    {
        /// <summary>
        /// The service channel is also cast to IClientChannel for Abort and Close, so it must be a
        /// WCF channel proxy. It stays null until Set_Appserver runs; a call made before that fails
        /// with NullReferenceException, which the general catch turns into a COMException.
        /// </summary>
        IReportService com;
        /// <summary>
        /// Holds the last ProgramLogin input, which InicializaServer replays after a reconnect.
        /// g_data_out and g_Txterror only receive that replayed login's outputs.
        /// </summary>
        Object g_data_in;
        Object g_data_out;
        string g_Txterror;
        String g_server;
        String g_service;

        /// <summary>
        /// FaultException derives from CommunicationException, so it must be caught first.
        /// Otherwise an error reported by the service would trigger a reconnect instead of being
        /// passed to the caller.
        /// </summary>
        public Object AS_ApplyUpdates(String ProviderName, Object Delta, Int32 MaxErrors, out Int32 ErrorCount, ref Object OwnerData)
        {
            try
            {
                var _result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop marshals as a VT_NULL
                // variant.
                return _result != null ? _result : DBNull.Value;
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and retries once. An exception thrown by the retry leaves the method
                // unwrapped, because the sibling catch clauses do not cover code inside a catch
                // block.
                InicializaServer();
                var _result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return _result != null ? _result : DBNull.Value;
            }
            catch (TimeoutException timeEx)
            {
                // After a timeout the channel is rebuilt for the next call, but this call still
                // fails with the inactivity message.
                InicializaServer();
                throw new COMException(timeEx.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_GetRecords(String ProviderName, Int32 Count, out Int32 RecsOut, Int32 Options, String CommandText, ref Object Params, ref Object OwnerData)
        {
            // Replaces missing values so the service never receives null or DBNull. Params =
            // DBNull becomes "" and is then wrapped as { "" }; a scalar 5 becomes { 5 }; an
            // existing array is passed as is.
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";
            var _paramList = Params is object[] ? Params as object[] : new object[] { Params };
            try
            {
                var _result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _paramList, ref OwnerData);
                // The caller's Params is reset to "", and any values the service wrote back into
                // _paramList are discarded.
                Params = "";
                return _result;
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                var _result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _paramList, ref OwnerData);
                Params = "";
                return _result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var _result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _paramList, ref OwnerData);
                Params = "";
                return _result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_DataRequest(String ProviderName, Object Data)
        {
            // The cast runs outside the try, so a non-array Data surfaces as InvalidCastException
            // instead of COMException. DBNull becomes { "" }.
            var _paramList = (!(Data is DBNull)) ? (object[])Data : new object[] { "" };

            try
            {
                return com.AS_DataRequest(ProviderName, _paramList);
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, _paramList);
            }
            catch (TimeoutException timeEx)
            {
                throw new COMException(timeEx.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException timeEx)
            {
                throw new COMException(timeEx.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_GetParams(String ProviderName, ref Object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException timeEx)
            {
                throw new COMException(timeEx.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_RowRequest(String ProviderName, Object Row, Int32 RequestType, ref Object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException timeEx)
            {
                throw new COMException(timeEx.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Makes no reconnect attempt: channel failures are reported only as COMException.
        /// </summary>
        public void AS_Execute(String ProviderName, String CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError)
        {
            try
            {
                // The input is stored before the call, so even a failed login's data is what
                // InicializaServer will replay.
                this.g_data_in = p_data_in;
                // A non-array p_data_in raises InvalidCastException, which the last catch reports
                // as a COMException carrying only the message.
                int _i = com.ProgramLogin((object[])p_data_in, out object[] _p_data_out, out p_txtError);
                p_data_out = _p_data_out;
                return _i;
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException ex)
            {                
                // Transport failures do not throw here. The caller gets 0, a boxed 0 as output and
                // the exception text in p_txtError.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0; 
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            // DBNull input becomes { "" }. Any other value must be an object[], and the cast runs
            // outside the try.
            object[] _paramList = (pDataIN is DBNull) ? new object[] { "" } : (object[])pDataIN;
            try
            {
                int _i = com.Generic(_paramList, out object[] _pDataOut);
                pDataOUT = _pDataOut;
                return _i;
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException ex)
            {
                // Connection loss is reported with the inactivity text and no reconnect. The type
                // name and message are joined with no separator, for example
                // "System.ServiceModel.CommunicationException" directly followed by the text.
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException ex)
            {
                // In this group of methods the type name and text are separated by two spaces.
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

         }
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // The service's array output is handed back through the Object out parameter as a
                // COM variant.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out object[] _pDataOut);
                pDataOUT = _pDataOut;
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The cast is inside the try, so a wrong input type reaches the general catch and
                // comes back as a COMException.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                int _i = com.EjecutarSQL((object[])pDataIN, out object[] _pDataOut, out pStError);
                pDataOUT = _pDataOut;
                return _i;
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and repeats the same statement once, with the original input.
                InicializaServer();
                int _i = com.EjecutarSQL((object[])pDataIN, out object[] _pDataOut, out pStError);
                pDataOUT = _pDataOut;
                return _i;
            }
            catch (TimeoutException ex)
            {
                // Rebuilds the channel so the next call can succeed, then reports this call as
                // failed.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
            
        }
        /// <summary>
        /// Rebuilds the connection from the stored server and service values and replays the saved
        /// login. A login result of 1 is treated as rejection and raised with the service's error
        /// text.
        /// </summary>
        private void InicializaServer()
        {
            // Aborts the old channel and replaces com, so the caller's retry runs on the new
            // channel.
            Set_Appserver(g_server, g_service);
            // This ProgramLogin call returns 0 instead of throwing when the transport fails again,
            // so the caller still goes on to its single retry, or after a timeout to its error.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        /// <summary>
        /// User-facing text appended to the exception type name whenever a timeout or channel
        /// failure is reported as inactivity.
        /// </summary>
        string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// The two values are kept so InicializaServer can build an identical channel later. Each
        /// call aborts the previous channel and replaces it.
        /// </summary>
        public void Set_Appserver(String server, String service)
        {
            this.g_server = server;
            this.g_service = service;
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<IReportService>(server, service).Channel;
        }

        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted WCF channel throws, so a faulted channel is aborted instead.
                // com is not set back to null.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else ((IClientChannel)com).Close();
            }
        }
    }
}
