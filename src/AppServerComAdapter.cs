/*
 * Exposes a WCF service channel to COM clients. Each method forwards its arguments over the
 * channel in com, first reshaping COM-style values (DBNull, single values, object) into the
 * object[] forms the contract takes where needed, and turns WCF failures into COMExceptions.
 * Set_Appserver builds the channel and has to run first; while com is null, a call fails with a
 * NullReferenceException, which the catch-all clauses wrap in a COMException. ProgramLogin records
 * its input, so that InicializaServer can later rebuild the channel from the saved host and port
 * and replay that login. Several methods call InicializaServer on a connection failure and then
 * retry once. Dispose releases the channel.
 */
using System;
using System.Runtime.InteropServices;

using Midas;
using KactusDiscovery;


namespace AppServerClient
{
    /// <summary>
    /// With AutoDual, COM clients get a dual interface generated from all the public members,
    /// including those from IAppServer. The Guid and ProgId are the registration identity, so COM
    /// clients registered against these values stop resolving if they change.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("01EFF4E7-56E0-4E17-99F7-424CB9C32954")]
    [ProgId("KNmCosgtBD.KNmCosgt")]
    public class AppServerComAdapter : IAppServerComAdapter, IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs, and replaced on each reconnect; every service call goes
        /// through it.
        /// </summary>
        ServiceReference.IAppServerService com;
        /// <summary>
        /// Set by ProgramLogin and sent again by InicializaServer after a reconnect; it stays null
        /// if no login has been attempted.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receives the replayed login's output; nothing shown here reads it back.
        /// </summary>
        object g_data_out;
        /// <summary>
        /// Error text from the replayed login, used as the COMException message when that login
        /// returns 1.
        /// </summary>
        String g_Txterror;
        /// <summary>
        /// Saved by Set_Appserver so that InicializaServer can reconnect to the same endpoint.
        /// </summary>
        String g_host;
        String g_port;

        #region Interfase IKProd

        #region Fix para carga de datos
        /// <summary>
        /// Appended to the exception type name for timeouts and some connection failures. The text
        /// tells the user that the inactivity time was exceeded and asks them to sign in again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Public and parameterless so that COM activation can create the object; com stays null
        /// until Set_Appserver.
        /// </summary>
        public AppServerComAdapter()
        {
        }

        /// <summary>
        /// Reconnects, then sends the last login again on the new channel, which the contract's
        /// SessionMode.Required makes a new session.
        /// </summary>
        private void InicializaServer()
        {
            // Aborts the current channel before replacing it, so any call still in flight on it
            // fails.
            Set_Appserver(g_host, g_port);
            // A return value of 1 is treated as a failed login; a connection failure inside
            // ProgramLogin returns 1 too.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }
        #endregion Fix para carga de datos

        #region IAppServer Members

        /// <summary>
        /// Retries once after a reconnect on CommunicationException. A second failure escapes as a
        /// raw WCF exception, not as a COMException, because it is thrown from inside a catch block.
        /// A timeout reconnects but does not send the delta again: the server may have applied it.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                // A null result is returned as DBNull.Value, so COM sees a null variant rather
                // than an empty one.
                object lObj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (lObj == null) ? DBNull.Value : lObj;
            }
            catch (System.ServiceModel.FaultException Ex) { throw new System.Runtime.InteropServices.COMException(Ex.Message); }
            catch (System.ServiceModel.CommunicationException)
            {
                // If the replayed login returns 1, InicializaServer throws a COMException and the
                // update is not sent again.
                InicializaServer();
                object lObj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (lObj == null) ? DBNull.Value : lObj;
            }
            catch (System.TimeoutException Ex)
            {
                InicializaServer();
                // The text is appended with no separator, e.g. "System.TimeoutException" followed
                // directly by the message.
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Message);
            }
            catch (Exception Ex) { throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message); }
        }

        /// <summary>
        /// Normalises the inputs before the call: a null CommandText becomes "", and Params is
        /// reshaped into the object[] the contract requires.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {

            if (CommandText == null)
            {
                CommandText = "";
            }
            // DBNull becomes "", which the else branch below wraps as [""].
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] lParams;
            // An object[] is passed through as is; any other single value, e.g. 5, is wrapped as
            // [5].
            if (Params is object[])
                lParams = (object[])Params;
            else
            {
                lParams = new object[1];
                lParams[0] = Params;
            }
            try
            {
                object lObj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lParams, ref OwnerData);
                // Params is reset after the call, so any values the service writes back into
                // lParams are not returned to the caller.
                Params = "";
                return lObj;
            }
            catch (System.ServiceModel.FaultException Ex) { throw new System.Runtime.InteropServices.COMException(Ex.Message); }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object lObj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lParams, ref OwnerData);
                Params = "";
                return lObj;
            }
            catch (System.TimeoutException)
            {
                // Unlike AS_ApplyUpdates and AS_DataRequest, a timeout here also reconnects and
                // repeats the read.
                InicializaServer();
                object lObj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lParams, ref OwnerData);
                Params = "";
                return lObj;
            }
            catch (Exception Ex) { throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message); }

        }
       
        /// <summary>
        /// Any non-DBNull Data is cast to object[] outside the try block. A value of another type
        /// therefore raises an InvalidCastException that no catch clause here wraps in a
        /// COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] lData;
            if (!(Data is DBNull))
                lData = (object[])Data;
            else
            {
                // DBNull becomes a one-element array holding "".
                lData = new object[1];
                lData[0] = "";
            }
            try { return com.AS_DataRequest(ProviderName, lData); }
            catch (System.ServiceModel.FaultException Ex) { throw new System.Runtime.InteropServices.COMException(Ex.Message); }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // A failure on this retry is thrown from inside the catch block, so it reaches the
                // caller as the raw WCF exception.
                return com.AS_DataRequest(ProviderName, lData);
            }
            catch (System.TimeoutException Ex) { throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Message); }
            catch (Exception Ex) { throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message); }
        }

        /// <summary>
        /// On a connection failure this reconnects and retries once; a timeout just throws.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try { return com.AS_GetProviderNames(); }
            catch (System.ServiceModel.FaultException Ex) { throw new System.Runtime.InteropServices.COMException(Ex.Message); }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException Ex) { throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Message); }
            catch (Exception Ex) { throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message); }
        }

        /// <summary>
        /// Same retry rules as AS_GetProviderNames; OwnerData is passed by ref to both attempts.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try { return com.AS_GetParams(ProviderName, ref OwnerData); }
            catch (System.ServiceModel.FaultException Ex) { throw new System.Runtime.InteropServices.COMException(Ex.Message); }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException Ex) { throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Message); }
            catch (Exception Ex) { throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message); }
        }

        /// <summary>
        /// Row is forwarded as is, with no DBNull or array conversion.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try { return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); }
            catch (System.ServiceModel.FaultException Ex) { throw new System.Runtime.InteropServices.COMException(Ex.Message); }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException Ex) { throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Message); }
            catch (Exception Ex) { throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message); }
        }

        /// <summary>
        /// Makes no reconnect or retry: a connection failure passes the WCF message through
        /// unchanged, the same way as a fault.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try { com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData); }
            catch (System.ServiceModel.FaultException Ex) { throw new System.Runtime.InteropServices.COMException(Ex.Message); }
            catch (System.ServiceModel.CommunicationException Ex) { throw new System.Runtime.InteropServices.COMException(Ex.Message); }
            catch (System.TimeoutException Ex) { throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Message); }
            catch (Exception Ex) { throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message); }
        }

        #endregion

        #region Set_Appserver
        /// <summary>
        /// The host and port are stored before the channel is built, so a later reconnect reuses
        /// the same endpoint values.
        /// </summary>
        public void Set_Appserver(String host, String port)
        {
            g_host = host;
            g_port = port;
            // Abort rather than Close, so a channel that is already faulted does not throw here.
            if (com != null)
                ((System.ServiceModel.IClientChannel)com).Abort();
            // Dispose and this method cast the result to IClientChannel, so it has to be a WCF
            // channel proxy.
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IAppServerService>(host, port).Channel;
        }
        #endregion

        #region IKProd Members

        /// <summary>
        /// Connection failures and timeouts return 1 instead of throwing. p_txtError then holds the
        /// exception message, and p_data_out holds a boxed 0, not an array.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast, so even input that fails the cast becomes the value a
                // later reconnect replays.
                g_data_in = p_data_in;
                object[] msg = (object[])p_data_in;
                object[] msgOUT;
                int siRetorno = com.ProgramLogin(msg, out msgOUT, out p_txtError);
                p_data_out = msgOUT;
                return siRetorno;
            }
            catch (System.ServiceModel.FaultException Ex) { throw new System.Runtime.InteropServices.COMException(Ex.Message); }
            catch (System.ServiceModel.CommunicationException Ex) { p_data_out = 0; p_txtError = Ex.Message; return 1; }
            catch (System.TimeoutException Ex) { p_data_out = 0; p_txtError = Ex.Message; return 1; }
            catch (Exception Ex) { throw new System.Runtime.InteropServices.COMException(Ex.Message); }
        }

        /// <summary>
        /// DBNull input becomes [""]; any other value has to be an object[], and that cast is
        /// outside the try block.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pData;
            if (!(pDataIN is System.DBNull))
                pData = (object[])pDataIN;
            else
            {
                pData = new object[1];
                pData[0] = "";
            }
            try
            {
                object[] pDataOUT2;
                // The status code from the service is returned unchanged; the output array is
                // boxed into pDataOUT.
                int siRetorno = com.Generic(pData, out pDataOUT2);
                pDataOUT = pDataOUT2;
                return siRetorno;
            }
            catch (System.ServiceModel.FaultException Ex) { throw new System.Runtime.InteropServices.COMException(Ex.Message); }
            catch (System.ServiceModel.CommunicationException Ex) { throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Message); }
            catch (System.TimeoutException Ex) { throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Message); }
            catch (Exception Ex) { throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message); }
        }

        /// <summary>
        /// Unlike the AS_ methods, these messages put two spaces between the type name and the
        /// text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException Ex) { throw new System.Runtime.InteropServices.COMException(Ex.Message); }
            catch (System.ServiceModel.CommunicationException Ex) { throw new COMException(Ex.GetType().FullName + "  " + Message); }
            catch (System.TimeoutException Ex) { throw new COMException(Ex.GetType().FullName + "  " + Message); }
            catch (Exception Ex) { throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message); }
        }

        /// <summary>
        /// Makes no reconnect; every failure becomes a COMException.
        /// </summary>
        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException Ex) { throw new System.Runtime.InteropServices.COMException(Ex.Message); }
            catch (System.ServiceModel.CommunicationException Ex) { throw new COMException(Ex.GetType().FullName + "  " + Message); }
            catch (System.TimeoutException Ex) { throw new COMException(Ex.GetType().FullName + "  " + Message); }
            catch (Exception Ex) { throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message); }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try block, so input of the wrong type arrives as a
                // COMException whose text starts with System.InvalidCastException.
                object[] pPrograma = (object[])pArrPrograma;
                object[] auxDataSalida;
                com.BuscarPathProgramaArreglo(pPrograma, pStParams, pStTipUsua, pStCodUsua, out auxDataSalida);
                pDataOUT = auxDataSalida;
            }
            catch (System.ServiceModel.FaultException Ex) { throw new System.Runtime.InteropServices.COMException(Ex.Message); }
            catch (System.ServiceModel.CommunicationException Ex) { throw new COMException(Ex.GetType().FullName + "  " + Message); }
            catch (System.TimeoutException Ex) { throw new COMException(Ex.GetType().FullName + "  " + Message); }
            catch (Exception Ex) { throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message); }
        }

        /// <summary>
        /// The service's int result is returned unchanged; a connection failure makes no reconnect.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pData = (object[])pDataIN;
                return com.GenerarRMT(pData);
            }
            catch (System.ServiceModel.FaultException Ex) { throw new System.Runtime.InteropServices.COMException(Ex.Message); }
            catch (System.ServiceModel.CommunicationException Ex) { throw new COMException(Ex.GetType().FullName + "  " + Message); }
            catch (System.TimeoutException Ex) { throw new COMException(Ex.GetType().FullName + "  " + Message); }
            catch (Exception Ex) { throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message); }
        }

        /// <summary>
        /// The input has to be an object[], and nothing is returned on success.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pData = (object[])pDataIN;
                com.AsignaEmpresa(pData);                
            }
            catch (System.ServiceModel.FaultException Ex) { throw new System.Runtime.InteropServices.COMException(Ex.Message); }
            catch (System.ServiceModel.CommunicationException Ex) { throw new COMException(Ex.GetType().FullName + "  " + Message); }
            catch (System.TimeoutException Ex) { throw new COMException(Ex.GetType().FullName + "  " + Message); }
            catch (Exception Ex) { throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message); }
        }

        /// <summary>
        /// The only IKProd call that retries after a reconnect, on connection failures. A timeout
        /// reconnects but does not send the statement again: the server may have run it.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError)
        {
            try
            {
                // pDataIN is cast inside the try block, so input of the wrong type becomes a
                // COMException.
                object[] pData = (object[])pDataIN;
                object[] pDataOUT2;
                int siRetorno = com.EjecutarSQL(pData, out pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return siRetorno;
            }
            catch (System.ServiceModel.FaultException Ex) { throw new System.Runtime.InteropServices.COMException(Ex.Message); }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // The cast is repeated because pData from the try block is out of scope here.
                object[] pData = (object[])pDataIN;
                object[] pDataOUT2;
                int siRetorno = com.EjecutarSQL(pData, out pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return siRetorno;
            }
            catch (System.TimeoutException Ex) {
                InicializaServer();
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex) { throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message); }
        }
        #endregion IKProd Members

          private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #endregion IKProd

        /// <summary>
        /// A faulted channel is aborted, because Close on a faulted WCF channel throws; otherwise
        /// Close shuts it down normally. com keeps its reference afterwards.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                    ((System.ServiceModel.IClientChannel)com).Abort();
                else
                    ((System.ServiceModel.IClientChannel)com).Close();
            }
        }
    }
}
