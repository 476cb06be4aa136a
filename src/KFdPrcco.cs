/*
 * Forwards calls from COM clients to a remote service over a WCF session channel and turns most
 * failures into a COMException for the client. Set_Appserver builds the channel and ProgramLogin
 * logs in. Both need to run before the other methods, because InicializaServer replays the host,
 * port and login input they store to rebuild the session. On a lost connection, AS_GetRecords,
 * AS_DataRequest, AS_GetProviderNames, AS_GetParams and AS_RowRequest rebuild the session and
 * repeat the call once, and AS_GetRecords does the same on a timeout. AS_ApplyUpdates and
 * EjecutarSQL rebuild without repeating, and the rest only report.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Description;
using KactusDiscovery;
using KFdPrccoBD.ServiceReference;


namespace KFdPrccoBD
{
    /// <summary>
    /// Registered for COM with a dual class interface under the ProgId below. It also implements
    /// Midas.IAppServer, whose AS_ methods are passed straight through to the service channel with
    /// the same names and arguments.
    /// </summary>
    [ComVisible(true)]
    [ClassInterfaceAttribute(ClassInterfaceType.AutoDual)]
    [Guid("FB5DC10A-F2E2-49CF-982B-D1202E42E92D")]
    [
       System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands" )
    ]
    [ ProgId("KFdPrccoBD.KFdPrcco") ]
    public class KFdPrcco : IKFdPrcco, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// The session channel every forwarded call uses. Set_Appserver replaces it, and
        /// InicializaServer goes through Set_Appserver to rebuild it.
        /// </summary>
        private KFdPrccoBD.ServiceReference.IKFdPrccoWCF com;
        /// <summary>
        /// The fixed text sent to the client when a call fails on a timeout or a lost connection
        /// and is not retried.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Input of the last ProgramLogin call, kept so InicializaServer can log in again with the
        /// same data on a new channel.
        /// </summary>
        private Object g_data_in;
        /// <summary>
        /// Outputs of the login that InicializaServer replays; g_Txterror becomes the COMException
        /// message when that login returns 1.
        /// </summary>
        private Object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint from the last Set_Appserver call, reused when InicializaServer rebuilds the
        /// channel.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// Leaves the channel null. Any forwarding call made before Set_Appserver fails inside its
        /// try block and comes back to the client as a COMException.
        /// </summary>
        public KFdPrcco()
        {
        }

        /// <summary>
        /// Rebuilds the session: it opens a new channel to the stored host and port, then replays
        /// the stored login on it. A login result of 1 raises a COMException with the returned
        /// error text. A transport failure or timeout during that login makes ProgramLogin return
        /// 0, so nothing is thrown here and the calling method carries on with the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(this.g_host, this.g_port);
            if (this.ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(this.g_Txterror);
            }
        }

        /// <summary>
        /// A lost connection or a timeout triggers one reconnect, but the delta is not sent again,
        /// since the server may already have applied it: the client gets a COMException. An
        /// exception from the reconnect escapes without being wrapped as a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                // ErrorCount and OwnerData are written straight through to the caller's out and
                // ref parameters.
                object result = com.AS_ApplyUpdates(ProviderName,Delta, MaxErrors, out ErrorCount, ref OwnerData);  
                if (result != null)
                {
                    return result;
                }
                else
                {
                    // A null result goes back as DBNull, which COM interop marshals as a null
                    // variant rather than an empty one.
                    return System.DBNull.Value;
                }
            }
            catch (System.ServiceModel.FaultException ex_01)
            {
                // A service-side fault passes on only its message, with no exception type name in
                // front, and the session is not rebuilt.
                throw new System.Runtime.InteropServices.COMException(ex_01.Message);
            }
            catch (System.ServiceModel.CommunicationException ex_02)
            {
                InicializaServer();
                // The message is the exception's full type name followed directly by the fixed
                // text, with no separator between them.
                throw new System.Runtime.InteropServices.COMException(ex_02.GetType().FullName + Message);
            }
            catch (System.TimeoutException ex_03)
            {
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex_03.GetType().FullName + Message);
            }
            catch (System.Exception exc_06)
            {
                throw new System.Runtime.InteropServices.COMException(exc_06.GetType().FullName + exc_06.Message);
            }
        }

        /// <summary>
        /// Reads records for ProviderName. It reshapes the variant inputs into what the service
        /// contract needs: a string command and an object[] parameter list.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                // DBNull becomes a one-element array holding an empty string: { "" }.
                Params = "";
            }
            // An array passes through unchanged, and any other value is wrapped as the only
            // element. For example, Params = 5 gives { 5 }, and a null Params, which is not an
            // object[], gives { null }.
            object[] arrParams;
            if (Params is object[] && !(Params is System.DBNull))
            {
                arrParams = (object[])Params;
            }
            else
            {
                arrParams = new object[1];
                arrParams[0] = Params;
            }
            try
            {
                // The service may write back into arrParams through ref, but on every successful
                // path the caller's Params comes back as an empty string.
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (System.ServiceModel.FaultException ex_01)
            {
                throw new System.Runtime.InteropServices.COMException(ex_01.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // On a lost connection the session is rebuilt and the read is sent once more with
                // the same arguments. A second failure, or a COMException from InicializaServer,
                // is raised inside this catch block, so it escapes with its own type and is not
                // caught by the clauses below.
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (System.TimeoutException)
            {
                // Timeouts get the same single rebuild-and-retry as lost connections.
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (System.Exception exc_07)
            {
                throw new System.Runtime.InteropServices.COMException(exc_07.GetType().FullName + exc_07.Message);
            }

        }

        /// <summary>
        /// Forwards a data request. Unlike AS_GetRecords, it only converts DBNull and expects every
        /// other value to be an array already.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrDataIn;
            // The cast runs before the try, so a non-array Data surfaces as InvalidCastException
            // rather than COMException. A null Data passes the check and is forwarded as a null
            // array.
            if (!(Data is DBNull))
            {
                arrDataIn = (object[])Data;
            }
            else
            {
                arrDataIn = new object[1];
                // DBNull is replaced by the one-element array { "" }.
                arrDataIn[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arrDataIn);
            }
            catch (System.ServiceModel.FaultException ex_01)
            {
                throw new System.Runtime.InteropServices.COMException(ex_01.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Only a lost connection is retried, once, after rebuilding the session; a timeout
                // is reported without reconnecting. An exception from the retry escapes unwrapped.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrDataIn);
            }
            catch (System.TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + Message);
            }
            catch (System.Exception exc_07)
            {
                throw new System.Runtime.InteropServices.COMException(exc_07.GetType().FullName + exc_07.Message);
            }
        }

        /// <summary>
        /// Same recovery as AS_DataRequest: one rebuild-and-retry on a lost connection, and a plain
        /// report on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex_01)
            {
                throw new System.Runtime.InteropServices.COMException(ex_01.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + Message);
            }
            catch (System.Exception exc_06)
            {
                throw new System.Runtime.InteropServices.COMException(exc_06.GetType().FullName + exc_06.Message);
            }
        }

        /// <summary>
        /// Same recovery as AS_DataRequest. OwnerData travels by ref in both the first call and the
        /// retry.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {

            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex_01)
            {
                throw new System.Runtime.InteropServices.COMException(ex_01.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + Message);
            }
            catch (System.Exception exc_06)
            {
                throw new System.Runtime.InteropServices.COMException(exc_06.GetType().FullName + exc_06.Message);
            }
        }

        /// <summary>
        /// Row is forwarded untouched, with none of the DBNull conversion that AS_GetRecords and
        /// AS_DataRequest apply.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex_01)
            {
                throw new System.Runtime.InteropServices.COMException(ex_01.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // The retry after rebuilding is not guarded, so a second failure reaches the
                // client with its own exception type.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + Message);
            }
            catch (System.Exception exc_06)
            {
                throw new System.Runtime.InteropServices.COMException(exc_06.GetType().FullName + exc_06.Message);
            }
        }

        /// <summary>
        /// Never rebuilds the session. A lost connection is reported with the exception's own
        /// message instead of the fixed text, and the channel is left as it is.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex_01)
            {
                throw new System.Runtime.InteropServices.COMException(ex_01.Message);
            }
            catch (System.ServiceModel.CommunicationException ex_02)
            {
                throw new System.Runtime.InteropServices.COMException(ex_02.Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + Message);
            }
            catch (System.Exception exc_06)
            {
                throw new System.Runtime.InteropServices.COMException(exc_06.GetType().FullName + exc_06.Message);
            }

        }

        /// <summary>
        /// Replaces the channel with a new one. The earlier channel, which may have faulted, is
        /// aborted first.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            // Stored first so InicializaServer can later rebuild the channel to the same endpoint.
            this.g_host = host;
            this.g_port=port;
            if (this.com != null)
            {
                ((IClientChannel)this.com).Abort();
            }
            // The channel is taken from a ServiceWrapper built for this host and port, and only
            // the channel is kept.
            this.com = new ServiceWrapper<IKFdPrccoWCF>(host, port).Channel;
        }

        [return: MarshalAs(UnmanagedType.I4)]
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the call, so InicializaServer replays this input even when this
                // login fails.
                g_data_in = p_data_in;
                object[] arrData;
                // The cast is inside the try, so a non-array input reaches the general catch and
                // becomes a COMException with only the cast error's message.
                int result = this.com.ProgramLogin((object[])p_data_in, out arrData, out p_txtError); 
                p_data_out = arrData;
                return result;
            }
            catch (System.ServiceModel.FaultException ex_01)
            {
                throw new System.Runtime.InteropServices.COMException(ex_01.Message);
            }
            catch (System.ServiceModel.CommunicationException ex_02)
            {
                // Transport failures do not throw. The caller gets 0 as the result, the integer 0
                // as output and the exception message as error text. InicializaServer treats only
                // a result of 1 as failure, so this case does not stop it.
                p_data_out=0;
                p_txtError= ex_02.Message;
                return 0;

            }
            catch (System.TimeoutException ex_03)
            {
                p_data_out = 0;
                p_txtError = ex_03.Message;
                return 0;
            }
            catch (System.Exception ex_06)
            {
                throw new System.Runtime.InteropServices.COMException(ex_06.Message);
            }
        }

        [return: MarshalAs(UnmanagedType.I4)]
        public int Generic(object pDataIN, out object pDataOUT)
        {
            // DBNull becomes { "" }. Any other input must be an object[] and is cast before the
            // try, so a mismatch raises InvalidCastException, not COMException.
            object[] arrDataIn;
            if (!(pDataIN is DBNull))
            {
                arrDataIn = (object[])pDataIN;
            }
            else
            {
                arrDataIn = new object[1];
                arrDataIn[0] = "";
            }
            try
            {
                object[] arrData;
                int result = this.com.Generic(arrDataIn,out arrData);
                pDataOUT = arrData;
                return result;
            }
            catch (System.ServiceModel.FaultException ex_01)
            {
                throw new System.Runtime.InteropServices.COMException(ex_01.Message);
            }
            catch (System.ServiceModel.CommunicationException ex_02)
            {
                // No reconnect here: lost connections and timeouts both report the type name
                // followed by the fixed text.
                throw new System.Runtime.InteropServices.COMException(ex_02.GetType().FullName + Message);
            }
            catch (System.TimeoutException ex_03)
            {
                throw new System.Runtime.InteropServices.COMException(ex_03.GetType().FullName + Message);
            }
            catch (System.Exception ex_06)
            {
                throw new System.Runtime.InteropServices.COMException(ex_06.GetType().FullName + ex_06.Message);
            }
        }

        /// <summary>
        /// None of the methods from here through AsignaEmpresa rebuild the session. Their messages
        /// put two spaces between the type name and the text, as in "System.TimeoutException"
        /// followed by two spaces and the fixed text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex_01)
            {
                throw new System.Runtime.InteropServices.COMException(ex_01.Message);
            }
            catch (System.ServiceModel.CommunicationException ex_02)
            {
                throw new System.Runtime.InteropServices.COMException(ex_02.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex_03)
            {
                throw new System.Runtime.InteropServices.COMException(ex_03.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex_06)
            {
                throw new System.Runtime.InteropServices.COMException(ex_06.GetType().FullName + "  " + ex_06.Message);
            }

        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                 // A void call: success returns nothing, and any failure reaches the client only
                 // as a COMException.
                 this.com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex_01)
            {
                throw new System.Runtime.InteropServices.COMException(ex_01.Message);
            }
            catch (System.ServiceModel.CommunicationException ex_02)
            {
                throw new System.Runtime.InteropServices.COMException(ex_02.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex_03)
            {
                throw new System.Runtime.InteropServices.COMException(ex_03.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex_06)
            {
                throw new System.Runtime.InteropServices.COMException(ex_06.GetType().FullName + "  " + ex_06.Message);
            }
        }

        public void  BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrData;
                // The cast is inside the try, so a non-array pArrPrograma returns as a
                // COMException beginning with System.InvalidCastException. pDataOUT receives the
                // service's array only when the call succeeds.
                this.com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out arrData);
                pDataOUT = arrData;
            }
            catch (System.ServiceModel.FaultException ex_01)
            {
                throw new System.Runtime.InteropServices.COMException(ex_01.Message);
            }
            catch (System.ServiceModel.CommunicationException ex_02)
            {
                throw new System.Runtime.InteropServices.COMException(ex_02.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex_03)
            {
                throw new System.Runtime.InteropServices.COMException(ex_03.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex_06)
            {
                throw new System.Runtime.InteropServices.COMException(ex_06.GetType().FullName + "  " + ex_06.Message);
            }
        }

        [return: MarshalAs(UnmanagedType.I4)]
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                // The service's integer is returned unchanged, and this wrapper gives none of its
                // values a meaning of its own.
                return this.com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex_01)
            {
                throw new System.Runtime.InteropServices.COMException(ex_01.Message);
            }
            catch (System.ServiceModel.CommunicationException ex_02)
            {
                throw new System.Runtime.InteropServices.COMException(ex_02.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex_03)
            {
                throw new System.Runtime.InteropServices.COMException(ex_03.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex_06)
            {
                throw new System.Runtime.InteropServices.COMException(ex_06.GetType().FullName + "  " + ex_06.Message);
            }

        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                // DBNull is not converted here, unlike Generic, so it fails the cast inside the
                // try and comes back as a COMException.
                this.com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex_01)
            {
                throw new System.Runtime.InteropServices.COMException(ex_01.Message);
            }
            catch (System.ServiceModel.CommunicationException ex_02)
            {
                throw new System.Runtime.InteropServices.COMException(ex_02.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex_03)
            {
                throw new System.Runtime.InteropServices.COMException(ex_03.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex_06)
            {
                throw new System.Runtime.InteropServices.COMException(ex_06.GetType().FullName + "  " + ex_06.Message);
            }

        }

        /// <summary>
        /// A lost connection or a timeout triggers one reconnect, but the statement is not run
        /// again, since the server may already have run it: the client gets a COMException. An
        /// exception from the reconnect escapes unwrapped.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I4)]
        public int EjecutarSQL(Object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] arrData;
                // The cast is inside the try, so a non-array or DBNull input comes back as a
                // COMException. pStError carries the service's text only when the call completes.
                int result = this.com.EjecutarSQL((object[])pDataIN, out arrData, out pStError);
                pDataOUT = arrData;
                return result;


            }
            catch (System.ServiceModel.FaultException ex_01)
            {
                throw new System.Runtime.InteropServices.COMException(ex_01.Message);
            }
            catch (System.ServiceModel.CommunicationException ex_02)
            {
                // Because the session is rebuilt before the error is raised, the client's next
                // call runs on a new, logged-in channel.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex_02.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex_03)
            {
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex_03.GetType().FullName + "  " + Message);
            }
            catch (System.Exception exc_06)
            {
                throw new System.Runtime.InteropServices.COMException(exc_06.GetType().FullName + "  " + exc_06.Message);
            }
        }

        /// <summary>
        /// Empty handler, and nothing attaches it to the channel.
        /// </summary>
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }


        #region IDisposable Members

        public void Dispose()
        {
            if (com != null)
            {
                // A faulted WCF channel throws if closed gracefully, so it is aborted; any other
                // state gets a normal Close. The com field keeps its reference afterwards.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

        #endregion

    }

}
