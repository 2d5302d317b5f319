/*
 * Exposes a WCF application-server client to COM callers. AppServerGateway forwards each call
 * through the channel held in com and reports service failures as COMException, except that
 * ProgramLogin returns 1 on transport errors and timeouts. Set_Appserver must run first to build
 * the channel, and ProgramLogin should follow it. Both store the address, service name and login
 * input that InicializaServer replays to open a fresh channel and log in again. The Midas data
 * calls other than AS_Execute, and EjecutarSQL, use that replay to retry once after a
 * communication error, and some also after a timeout; Dispose closes the channel, or aborts it
 * when faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using ServiceBridge.ServiceReference;


namespace ServiceBridge
{
    /// <summary>
    /// COM-visible contract with a fixed interface GUID, so COM clients can bind to these members;
    /// AppServerGateway implements it.
    /// </summary>
    [Guid("DE1B93F3-2EE8-4E9C-8C27-462AB2112DBD")]
    [ComVisible(true)]
    public interface IAppServerGateway
    {
        /// <summary>
        /// Must be called before any other member, because it creates the channel that the other
        /// calls use.
        /// </summary>
        void Set_Appserver(string address, string service); 
        
        /// <summary>
        /// Returns the service's status code; 1 is also produced locally when the service can't be
        /// reached, with the error text in p_txtError.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError); 
        
        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor(); 

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT); 
            
        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    
    /// <summary>
    /// Registered under a fixed class GUID and ProgId; AutoDual exposes every public member, the
    /// Midas.IAppServer methods included, through a dual class interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("8988FFBE-862A-408D-A5F9-E7709F9B9B43"), ClassInterface(ClassInterfaceType.AutoDual), ProgId("KNmRnoccBD.KNmRnocc")]
    public class AppServerGateway : IAppServerGateway, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Proxy for the remote service: null until Set_Appserver runs, and replaced each time
        /// InicializaServer reconnects.
        /// </summary>
        private IAppServerService com;         
        /// <summary>
        /// Fixed session-inactivity text asking the user to log in again, reported in place of the
        /// exception text on many timeouts and communication errors.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Last login input, kept so that InicializaServer can replay the login on a new channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the output and error text of replayed logins; only g_Txterror is read, to build
        /// the exception when a replay fails.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint address and service name from the last Set_Appserver call, reused to rebuild
        /// the channel.
        /// </summary>
        private string g_address;
        private string g_service;
        
        public AppServerGateway ()
        {
            
        }

        /* Midas.IAppServer
         */
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so it must be caught first: a
            // fault raised by the service is reported as-is, and only transport errors reach the
            // reconnect-and-retry branches below.
            try
            {
                object retVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so the COM caller receives a null variant
                // instead of an empty one.
                return retVal == null ? DBNull.Value : retVal;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects, logs in again, then retries once; an exception from the retry is
                // thrown from inside this catch block, so the sibling handlers don't convert it.
                InicializaServer();
                object retVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return retVal == null ? DBNull.Value : retVal;
            }
            catch (TimeoutException)
            {
                // Timeouts get the same single reconnect and retry as transport errors.
                InicializaServer();
                object retVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return retVal == null ? DBNull.Value : retVal;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // COM callers may pass null or DBNull; both are normalized to empty strings before the
            // call.
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";
            // The service expects an array, so a single value is wrapped: Params = 5 becomes { 5
            // }, and DBNull becomes { "" }.
            object[] p = Params is object[] ? (object[])Params : new object[] { Params };

            try
            {
                object retVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                // The caller's Params is reset to an empty string; the array the service sent back
                // in p is not returned.
                Params = "";
                return retVal;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object retVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                Params = "";
                return retVal;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object retVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                Params = "";
                return retVal;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            // DBNull becomes a one-element array holding an empty string. Any other value must
            // already be an object array, and this cast runs outside the try, so a mismatch
            // surfaces as InvalidCastException rather than COMException.
            object[] d = !(Data is DBNull) ? (object[])Data : new object[] { "" };
            try
            {
                return com.AS_DataRequest(ProviderName, d);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Only transport errors get a reconnect and retry here; a timeout is reported with
                // the fixed session-inactivity message instead.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, d);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Unlike the other Midas calls, no error triggers a reconnect here; transport errors are
        /// rethrown with their own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Rebuilds the channel from the stored address and service, then replays the last login
        /// input on it. Set_Appserver and ProgramLogin must both have run before this, or the
        /// stored fields are still null. A status of 1, which ProgramLogin also returns when the
        /// server is unreachable, throws a COMException carrying the login error text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_address, g_service);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1) throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Stores the endpoint for later reconnects and creates the channel; every other member
        /// depends on com being set here first.
        /// </summary>
        public void Set_Appserver(string address, string service)
        {
            g_address = address;
            g_service = service;
            com = new ServiceWrapper<IAppServerService>(address, service).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
            
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so a later reconnect replays this input
                // even when this login fails.
                g_data_in = p_data_in;
                object[] dataIn = (object[])p_data_in;
                object[] dataOut;
                int status = com.ProgramLogin(dataIn, out dataOut, out p_txtError);

                p_data_out = dataOut;
                return status;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Transport failures and timeouts don't throw here. The caller, and
                // InicializaServer, get status 1, the message in p_txtError and 0 as the output.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            // DBNull becomes { "" }; any other input must be an object array, and the cast runs
            // before the try block.
            object[] param = pDataIN is DBNull ? new object[] { "" } : (Object[])pDataIN;
            try
            {
                object[] dataOut;
                int status = com.Generic(param, out dataOut);
                pDataOUT = dataOut;
                return status;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnect here: a transport error or timeout is reported with the fixed
                // message, appended directly after the exception type name.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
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
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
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
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] programa = (object[])pArrPrograma;
                // The service returns a typed object array, which is passed back as object so that
                // COM receives it as a variant.
                com.BuscarPathProgramaArreglo(programa, pStParams, pStTipUsua, pStCodUsua, out object[] pDataOut);
                pDataOUT = pDataOut;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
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
                Object[] param = (Object[])pDataIN;
                return com.GenerarRMT(param);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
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
                Object[] param = (Object[])pDataIN;
                com.AsignaEmpresa(param);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Like AS_ApplyUpdates, this retries once after a reconnect on both transport errors and
        /// timeouts; each retry branch casts the input again.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] p_data = (Object[])pDataIN;
                var intError = com.EjecutarSQL(p_data, out object[] pDataOut, out pStError);
                pDataOUT = pDataOut;
                return intError;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                Object[] param = (Object[])pDataIN;
                var intError = com.EjecutarSQL(param, out object[] pDataOut, out pStError);
                pDataOUT = pDataOut;
                return intError;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                Object[] param = (Object[])pDataIN;
                var intError = com.EjecutarSQL(param, out object[] pDataOut, out pStError);
                pDataOUT = pDataOut;
                return intError;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Releases only the current channel. A faulted WCF channel must be aborted because Close
        /// on it would throw; otherwise Close ends the session gracefully.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Relies on the proxy from ServiceWrapper also implementing IClientChannel; if it
                // doesn't, this cast throws.
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                    return;
                }
                channel.Close();
            }
        }
    }
}
