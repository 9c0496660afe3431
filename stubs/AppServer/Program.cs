// Stand-in for the application server behind IKGnAplogWCF. It has no database, providers,
// programs or companies: each answer is computed from what the call sent, so that KGnAplogBD
// can run here. Start: mono AppServer.exe PORT [PROVIDER ...]
using System;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KGnAplogBD.ServiceReference;

namespace AppServer
{
    public class Program
    {
        static void Main(string[] args)
        {
            string[] proveedores = new string[args.Length - 1];
            Array.Copy(args, 1, proveedores, 0, proveedores.Length);
            ServidorHost host = ServidorHost.Abrir(int.Parse(args[0]), proveedores);
            Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    /// <summary>
    /// The service host with the Midas provider names that it serves.
    /// </summary>
    public class ServidorHost : ServiceHost
    {
        public readonly string[] Proveedores;

        ServidorHost(string[] proveedores) : base(typeof(Servidor))
        {
            Proveedores = proveedores;
        }

        /// <summary>
        /// Opens the service at net.tcp://localhost:puerto/IKGnAplogWCF.
        /// </summary>
        public static ServidorHost Abrir(int puerto, string[] proveedores)
        {
            ServidorHost host = new ServidorHost(proveedores);
            TiposConocidos.Aplicar(host.AddServiceEndpoint(typeof(IKGnAplogWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/IKGnAplogWCF"));
            host.Open();
            return host;
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servidor : IKGnAplogWCF
    {
        string usuario, empresa;

        void ValidaSesion()
        {
            if (usuario == null)
                throw new FaultException("La sesion no tiene login");
        }

        void ValidaProveedor(string ProviderName)
        {
            ValidaSesion();
            if (Array.IndexOf(((ServidorHost)OperationContext.Current.Host).Proveedores, ProviderName) < 0)
                throw new FaultException("Proveedor desconocido: " + ProviderName);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Se requiere un usuario";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidaSesion();
            empresa = (string)pDataIN[0];
        }

        public DateTime BuscarFechaServidor()
        {
            ValidaSesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidaSesion();
            Console.WriteLine("Salida de " + usuario + ": " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidaSesion();
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
                pDataOUT[i] = pArrPrograma[i] + ".exe " + pStParams;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidaSesion();
            return pDataIN.Length;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidaSesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidaSesion();
            pDataOUT = null;
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "La sentencia SQL esta vacia";
                return 1;
            }
            pDataOUT = new object[] { pDataIN[0], empresa };
            pStError = "";
            return 0;
        }

        public object AS_GetProviderNames()
        {
            ValidaSesion();
            return string.Join(",", ((ServidorHost)OperationContext.Current.Host).Proveedores);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ValidaProveedor(ProviderName);
            RecsOut = Count;
            return new object[] { CommandText, Params };
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ValidaProveedor(ProviderName);
            ErrorCount = 0;
            return null;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ValidaProveedor(ProviderName);
            return Data;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ValidaProveedor(ProviderName);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ValidaProveedor(ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ValidaProveedor(ProviderName);
            Params = CommandText;
        }
    }
}
