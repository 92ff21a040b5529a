// Stand-in for the WCF application server that KNmAjcau talks to, which can't be had here. It
// serves the contract on net.tcp://127.0.0.1:PORT/ and computes its answers from what it receives.
namespace AppServer
{
    using KNmAjcauBD.ServiceReference;
    using System;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;

    public static class Program
    {
        public static void Main(string[] args)
        {
            Open(int.Parse(args[0]), args.Skip(1).ToArray());
            Console.WriteLine("Serving on net.tcp://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Open(int port, params string[] providers)
        {
            AppService.Providers = providers;
            ServiceHost host = new ServiceHost(typeof(AppService), new Uri("net.tcp://127.0.0.1:" + port + "/"));
            KactusDiscovery.OperationKnownTypesBehavior.Apply(host.AddServiceEndpoint(typeof(IKNmAjcauWCF), new NetTcpBinding(SecurityMode.None), ""));
            host.Open();
            return host;
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppService : IKNmAjcauWCF
    {
        public static string[] Providers;
        private bool loggedIn;

        private static string Show(object value)
        {
            object[] array = value as object[];
            return array == null ? Convert.ToString(value) : "{" + string.Join(", ", array.Select(Show)) + "}";
        }

        private void Received(string operation, params object[] arguments)
        {
            Console.WriteLine(operation + "(" + string.Join(", ", arguments.Select(Show)) + ")");
            if (operation != "ProgramLogin" && !this.loggedIn)
            {
                throw new FaultException(operation + ": the session has not logged in");
            }
        }

        private void Provider(string operation, string providerName, params object[] arguments)
        {
            this.Received(operation, new object[] { providerName }.Concat(arguments).ToArray());
            if (!Providers.Contains(providerName))
            {
                throw new FaultException(operation + ": unknown provider " + providerName);
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            this.Received("ProgramLogin", (object)pDataIN);
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "ProgramLogin: no user given";
                return 1;
            }
            this.loggedIn = true;
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            this.Received("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            this.Received("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            this.Received("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            this.Received("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            this.Received("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            this.Received("ActualizarSalidas", pStCodProg);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            this.Received("AsignaEmpresa", (object)pDataIN);
        }

        public object AS_GetProviderNames()
        {
            this.Received("AS_GetProviderNames");
            return string.Join(",", Providers);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            this.Provider("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Count;
            return new object[] { ProviderName, CommandText, Params };
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            this.Provider("AS_DataRequest", ProviderName, (object)Data);
            return Data;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            this.Provider("AS_GetParams", ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            this.Provider("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            this.Provider("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            this.Provider("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }
    }
}
