/*
 * Exposes the service operations to COM clients by forwarding each call to a sessionful WCF
 * channel held in a single field. Set_Appserver must run first to build that channel, and
 * ProgramLogin records the login input. Together these let InicializaServer rebuild the channel
 * and log in again from the stored host, port and input. Each method turns COM variants into the
 * object[] shapes the contract expects. Each then maps channel exceptions to a COMException, to a
 * 0 result with error text, or to one reconnect and retry, and the choice differs from method to
 * method.
 */
using KactusDiscovery;
using Midas;
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KBpReLiPBD.ServiceReference;

namespace KBpReLiPBD
{
    /// <summary>
    /// COM-visible bridge that forwards each call to the session-based service channel.
    /// FaultException is passed on with its own message, and other failures become COMException.
    /// Some methods reconnect and retry once after a dropped link.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("EBD60D3F-664A-43A3-BE85-4002B683DE09")]
    [ProgId("KBpReLiPBD.KBpReLiP")]
    [ComVisible(true)]
    public class KBpReLiP : IServiceBridge, IAppServer, IDisposable
    {
        /// <summary>
        /// Fixed notice, asking the user to sign in again after inactivity, appended to the
        /// exception type name when a transport failure or timeout is reported without a retry.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Null until Set_Appserver runs. Each reconnect replaces it with a new proxy, so the retry
        /// calls below read this field again rather than a local copy.
        /// </summary>
        private IKBpReLiPWCF channel;
       
        /// <summary>
        /// g_data_in keeps the last login input so InicializaServer can replay ProgramLogin;
        /// g_data_out only receives that replay's output.
        /// </summary>
        private object g_data_in, g_data_out;
        /// <summary>
        /// Host and port are kept for reconnects; g_Txterror receives the error text of the last
        /// replayed login.
        /// </summary>
        private string g_Txterror, g_host, g_port;

        /// <summary>
        /// Creates no channel, so Set_Appserver has to be called before any forwarding method.
        /// </summary>
        public KBpReLiP()
        {
        }
        /// <summary>
        /// Rebuilds the channel from the stored endpoint and logs in again with the stored input,
        /// so the caller can repeat its operation on the fresh session.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);

            // Only a result of 1 counts as failure here. ProgramLogin turns transport errors and
            // timeouts into 0, so a login that cannot reach the server does not throw, and the
            // caller's retry still runs.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw (new COMException(g_Txterror));
            }
        }
        
        /// <summary>
        /// Stores the host and port for later reconnects, then aborts the old channel and replaces it.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // The old proxy is aborted before it is replaced, so a reconnect does not leave its
            // session open.
            if (channel != null)
                ((IClientChannel)channel).Abort();
            // Only the wrapper's Channel is kept; Abort and Dispose cast it to IClientChannel, so
            // it must implement that interface.
            channel = new ServiceWrapper<IKBpReLiPWCF>(host, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

       /// <summary>
       /// Retries once after either a transport failure or a timeout. An exception thrown by the
       /// retry leaves the method unwrapped, because sibling catch clauses only guard the try
       /// block.
       /// </summary>
       public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // The FaultException clause must stay above the CommunicationException one.
            // FaultException derives from it, so the reverse order does not compile, and server
            // faults would otherwise be treated as dropped links.
            try
            {
                object a = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop marshals as a VT_NULL
                // variant rather than an empty one.
                if (a == null)
                    return DBNull.Value;
                return a;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Reconnects and logs in again, then repeats the call with the same arguments.
                InicializaServer();
                object a = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (a == null)
                    return DBNull.Value;
                return a;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                object a = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (a == null)
                    return DBNull.Value;
                return a;
            }
            catch (Exception e)
            {
                // The full type name is joined directly to the message with no separator between
                // them.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        
        /// <summary>
        /// Normalises the COM arguments before forwarding: a null CommandText becomes empty, and
        /// Params is always sent as an object[].
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull Params becomes an empty string, which the next step wraps, so the server
            // receives {""}.
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] p;
            // An array is forwarded as is, and any other value is wrapped. For example, Params = 5
            // is sent as {5}, and null is sent as {null}.
            if (Params is object[])
            {
                p = (object[])Params;
            }
            else
            {
                p = new object[1];
                p[0] = Params;
            }
            try
            {
                object a = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                // The caller's Params is reset to an empty string, so nothing the server writes
                // back into p is returned to COM.
                Params = "";
                return a;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Same reconnect and retry as AS_ApplyUpdates, reusing the array already built in
                // p.
                InicializaServer();
                object a = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                Params = "";
                return a;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                object a = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                Params = "";
                return a;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }
        
        /// <summary>
        /// A transport failure reconnects and retries once, but a timeout is reported with the
        /// inactivity notice and no retry.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] p;
            // This cast runs before the try block, so a Data value that is neither DBNull nor an
            // object[] throws InvalidCastException straight to the caller instead of a
            // COMException. DBNull is sent as {""}.
            if (!(Data is DBNull))
            {
                p = (object[])Data;
            }
            else
            {
                p = new object[1];
                p[0] = "";
            }
            try
            {
                return channel.AS_DataRequest(ProviderName, p);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return channel.AS_DataRequest(ProviderName, p);
            }
            catch (TimeoutException e)
            {
                // Gives the exception's full type name followed directly by the fixed notice, with
                // no separator.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same error mapping as AS_DataRequest: reconnect on transport failure, notice on timeout.
        /// No argument conversion is needed.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return channel.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return channel.AS_GetProviderNames();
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
        /// OwnerData is passed through by reference unchanged, under the same error mapping as
        /// AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return channel.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return channel.AS_GetParams(ProviderName, ref OwnerData);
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
        /// Row is forwarded as the caller gave it, unlike AS_DataRequest, which turns its input
        /// into an array.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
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
        /// Never reconnects. A transport failure is reported with its own message, and a timeout
        /// with the fixed notice.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                channel.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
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
        /// Stores the raw input, then forwards it as object[]. Transport failures and timeouts do
        /// not throw: they return 0, with a boxed 0 in p_data_out and the exception message in
        /// p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast, so InicializaServer replays exactly what the caller last
                // passed in, even if that input failed the cast.
                g_data_in = p_data_in;
                object[] pDataIN = (object[]) p_data_in;
            
                object[] pDataOUT;
                int res = channel.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return res;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                // Unlike most methods here, this message leaves out the exception type name.
                throw new COMException(e.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arr;
            // DBNull is sent as {""}. Any other value must be an object[], and because this cast
            // sits outside the try, a mismatch raises InvalidCastException directly.
            if (pDataIN is DBNull)
            {
                arr = new object[1];
                arr[0] = "";
            }
            else
                arr = (object[])pDataIN;
            try
            {
                object[] outDt;
                int res = channel.Generic(arr, out outDt);
                pDataOUT = outDt;
                return res;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // No retry: a transport failure and a timeout both report the type name plus the
                // inactivity notice.
                throw new COMException(e.GetType().FullName + Message);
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
        /// Never retries. Non-fault failures read as type name, two spaces, then text, for example
        /// "System.TimeoutException  " followed by the notice.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return channel.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Same mapping and two-space format as BuscarFechaServidor, with no reconnect.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                channel.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The cast sits inside the try, so an input that is not an object[] surfaces as a
        /// COMException whose text starts with System.InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arr = (object[])pArrPrograma;
                object[] outDt;
                channel.BuscarPathProgramaArreglo(arr, pStParams, pStTipUsua, pStCodUsua, out outDt);
                pDataOUT = outDt;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Same error mapping as BuscarFechaServidor; the int result is passed back unchanged.
        /// </summary>
        public  int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] arr = (object[])pDataIN;
                return channel.GenerarRMT(arr);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Same error mapping as BuscarFechaServidor; no result is returned.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] arr = (object[])pDataIN;
                channel.AsignaEmpresa(arr);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        
        /// <summary>
        /// Reconnects and retries once on both transport failure and timeout, like AS_ApplyUpdates.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] arr, outDt;
            int res;
            
            try
            {
                arr = (object[])pDataIN;
                res = channel.EjecutarSQL(arr, out outDt, out pStError);
                pDataOUT = outDt;
                return res;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                // The cast must be repeated here because C# does not treat a variable assigned
                // inside try as definitely assigned in catch.
                arr = (object[])pDataIN;
                res = channel.EjecutarSQL(arr, out outDt, out pStError);
                pDataOUT = outDt;
                return res;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                arr = (object[])pDataIN;
                res = channel.EjecutarSQL(arr, out outDt, out pStError);
                pDataOUT = outDt;
                return res;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Follows ProgramLogin rather than retrying: transport failures and timeouts return 0,
        /// with a boxed 0 in pDataOut and the exception message in pStError.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] arr = (object[])pDataIn, outDt;
                int res = channel.Procesar(arr, out outDt, out pStError);
                pDataOut = outDt;
                return res;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                pDataOut = 0;
                pStError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                pDataOut = 0;
                pStError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Same reconnect and retry shape as EjecutarSQL, with the input cast again in each retry
        /// branch.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            object[] arr, outDt;
            int res;
            try
            {
                arr = (object[])pDataIn;
                res = channel.Progreso(arr, out outDt, out pStError);
                pDataOut = outDt;
                return res;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {   
                InicializaServer();
                arr = (object[])pDataIn;
                res = channel.Progreso(arr, out outDt, out pStError);
                pDataOut = outDt;
                return res;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                arr = (object[])pDataIn;
                res = channel.Progreso(arr, out outDt, out pStError);
                pDataOut = outDt;
                return res;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Abort is needed for a faulted channel, since Close on a faulted channel throws. Channels
        /// replaced earlier were already aborted by Set_Appserver.
        /// </summary>
        public void Dispose()
        {
            // The channel stays null until Set_Appserver runs, so disposing an instance that was
            // never connected does nothing.
            if (channel != null)
            {
                if (((IClientChannel)channel).State == CommunicationState.Faulted)
                    ((IClientChannel)channel).Abort();
                else ((IClientChannel)channel).Close();
            }
        }
    }
}
