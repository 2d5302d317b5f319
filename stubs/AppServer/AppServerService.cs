// A plain in-memory stand-in for the Kactus application server (WCF service IKNmRnoccWCF), not its logic:
// it hosts ServiceBridge's own contract over net.tcp with transport security and keeps its providers in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using ServiceBridge.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        private static readonly Dictionary<string, List<string>> providers = new Dictionary<string, List<string>>();
        private string user;
        private object company;

        public static void Main(string[] args)
        {
            ServiceHost host = Open(args.Length > 0 ? int.Parse(args[0]) : 8523, args.Length > 1 ? args[1] : "KNmRnoccWCF");
            Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address);
            if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
            host.Close();
        }

        public static ServiceHost Open(int port, string name)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + port + "/" + name);
            host.Open();
            return host;
        }

        private void Check()
        {
            if (user == null) throw new FaultException("No hay una sesión abierta");
        }

        private static object[] Records(string provider)
        {
            lock (providers)
            {
                if (!providers.ContainsKey(provider)) throw new FaultException("Proveedor desconocido: " + provider);
                return providers[provider].ToArray<object>();
            }
        }

        private static void Add(string provider, IEnumerable<object> records)
        {
            lock (providers)
            {
                if (!providers.ContainsKey(provider)) providers[provider] = new List<string>();
                providers[provider].AddRange(records.Select(Convert.ToString));
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            pStError = "";
            if (pDataIN.Length < 2 || string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario y clave son obligatorios";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Check();
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Check();
            company = pDataIN[0];
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Check();
            pDataOUT = new[] { company }.Concat(pDataIN).ToArray();
            return 0;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Check();
            Add("SALIDAS", new[] { pStCodProg });
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Check();
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Check();
            if (pDataIN.Length == 0) return 1;
            Add("RMT", pDataIN);
            return 0;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Check();
            string sql = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[0];
            pStError = "";
            if (!sql.StartsWith("SELECT * FROM "))
            {
                pStError = "Sentencia no soportada: " + sql;
                return 1;
            }
            pDataOUT = Records(sql.Substring("SELECT * FROM ".Length));
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Check();
            Add(ProviderName, Convert.ToString(Delta).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Check();
            object[] records = Records(ProviderName).Take(Count == -1 ? int.MaxValue : Count).ToArray();
            RecsOut = records.Length;
            return string.Join("\n", records);
        }

        public object AS_GetProviderNames()
        {
            Check();
            lock (providers) return string.Join("\n", providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Check();
            return Records(ProviderName).Length;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Check();
            return Records(ProviderName).FirstOrDefault(r => r.Equals(Row));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Check();
            return string.Join("\n", Records(ProviderName).Where(r => ((string)r).Contains(Convert.ToString(Data[0]))));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Check();
            if (CommandText != "DELETE") throw new FaultException("Comando no soportado: " + CommandText);
            lock (providers)
            {
                Records(ProviderName);
                providers[ProviderName].Clear();
            }
        }
    }
}
