// Stand-in for the app server, which can't be had here: it serves the IAppServerService contract
// on localhost over net.tcp and answers each call from the call's own values, running no SQL.
using System;
using System.ServiceModel;
using System.Text;
using System.Threading;

using AppServerClient.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        /// <summary>Provider names the running host was opened with.</summary>
        static string[] providers = new string[0];
        bool loggedIn;

        /// <summary>Opens the stand-in on net.tcp://localhost:port/IAppServerService.</summary>
        public static ServiceHost Open(int port, params string[] providerNames)
        {
            providers = providerNames;
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None),
                String.Format("net.tcp://localhost:{0}/IAppServerService", port));
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            string[] providerNames = new string[args.Length - 1];
            Array.Copy(args, 1, providerNames, 0, providerNames.Length);
            Open(port, providerNames);
            Console.WriteLine("AppServer stand-in listening on net.tcp://localhost:{0}/IAppServerService", port);
            Thread.Sleep(Timeout.Infinite);
        }

        void RequireLogin()
        {
            if (!loggedIn)
                throw new FaultException("Login required: call ProgramLogin on this session first");
        }

        public object AS_ApplyUpdates(String ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            RequireLogin();
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RequireLogin();
            RecsOut = Count;
            return Encoding.UTF8.GetBytes(CommandText);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            RequireLogin();
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            RequireLogin();
            return String.Join(";", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            RequireLogin();
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            RequireLogin();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            RequireLogin();
            OwnerData = CommandText;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out String pStError)
        {
            if (pDataIN != null && pDataIN.Length > 0 && pDataIN[0] is string && (string)pDataIN[0] != "")
            {
                loggedIn = true;
                pDataOUT = pDataIN;
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "The user is missing";
            return 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            RequireLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(String pStCodProg)
        {
            RequireLogin();
            Console.WriteLine("ActualizarSalidas {0}", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            RequireLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            RequireLogin();
            Console.WriteLine("AsignaEmpresa {0}", String.Join(", ", pDataIN));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out String pStError)
        {
            RequireLogin();
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
