// Stand-in for the application server, a much larger program that is not to be had here. It hosts
// the library's contract IKBpReLiPWCF and computes each reply from what it receives, so that the
// bridge can run against it.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KBpReLiPBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IKBpReLiPWCF
    {
        // Provider packets, shared by all sessions.
        private static readonly Dictionary<string, object> packets = new Dictionary<string, object>();
        private bool loggedIn;

        /// <summary>
        /// Hosts the service at net.tcp://localhost:port/KBpReLiPWCF; the caller closes the host.
        /// </summary>
        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IKBpReLiPWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/KBpReLiPWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Open(int.Parse(args[0]));
            Console.WriteLine("Application server stand-in listening on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        private void CheckLogin()
        {
            if (!loggedIn)
                throw new FaultException("The session has not logged in");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pDataOUT = null;
                pStError = "Login refused: the user is empty";
                return 1;
            }
            loggedIn = true;
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckLogin();
            lock (packets)
                packets[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            CheckLogin();
            object packet;
            lock (packets)
                packets.TryGetValue(ProviderName, out packet);
            RecsOut = packet == null ? 0 : 1;
            return packet;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            lock (packets)
                return string.Join(",", packets.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            CheckLogin();
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckLogin();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            CheckLogin();
            Params = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pStError = "";
            return Generic(pDataIN, out pDataOUT);
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            pStError = "";
            return Generic(pDataIn, out pDataOut);
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            pStError = "";
            return Generic(pDataIn, out pDataOut);
        }
    }
}
