// Stand-in for the WCF application server that KNmSsgho calls through IKNmSsghoWCF. It is not the
// real server: it runs no SQL and has no providers of data behind it. Each answer is computed from
// the call's input or from its session's state, so that the library's code can run against it.
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmSsghoBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorAplicacion : IKNmSsghoWCF
    {
        static string[] Proveedores = new string[0];

        string usuario;
        string empresa;

        public static void Main(string[] args)
        {
            Abrir(int.Parse(args[0]), args.Skip(1).ToArray());
            Console.WriteLine("Escuchando en net.tcp://localhost:" + args[0] + "/IKNmSsghoWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Opens the host on the given port, with the given provider names as the server's providers.
        /// </summary>
        public static ServiceHost Abrir(int puerto, params string[] proveedores)
        {
            Proveedores = proveedores;
            ServiceHost host = new ServiceHost(typeof(ServidorAplicacion));
            host.AddServiceEndpoint(typeof(IKNmSsghoWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + puerto + "/IKNmSsghoWCF");
            host.Open();
            return host;
        }

        /// <summary>
        /// Prints the call and its arguments, then refuses it when the session has not logged in.
        /// </summary>
        void Recibir(string operacion, params object[] argumentos)
        {
            Console.WriteLine("[" + usuario + "] " + operacion + "(" + string.Join(", ", argumentos.Select(Texto)) + ")");
            if (usuario == null)
            {
                throw new FaultException("La sesión no ha iniciado: por favor ingrese nuevamente");
            }
        }

        static string Texto(object valor)
        {
            if (valor == null)
            {
                return "null";
            }
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "{" + string.Join(", ", arreglo.Select(Texto)) + "}";
        }

        void RecibirProveedor(string operacion, string ProviderName, params object[] argumentos)
        {
            Recibir(operacion, new object[] { ProviderName }.Concat(argumentos).ToArray());
            if (!Proveedores.Contains(ProviderName))
            {
                throw new FaultException("El proveedor " + ProviderName + " no existe");
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin(" + Texto(pDataIN) + ")");
            pDataOUT = new object[0];
            if (pDataIN == null || pDataIN.Length < 2 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0]))
                || string.IsNullOrEmpty(Convert.ToString(pDataIN[1])))
            {
                pStError = "Usuario y contraseña son obligatorios";
                return 1;
            }
            usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { usuario, OperationContext.Current.SessionId };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Recibir("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Recibir("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Recibir("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Recibir("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Recibir("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Recibir("AsignaEmpresa", pDataIN);
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibir("EjecutarSQL", pDataIN);
            pDataOUT = new object[] { empresa }.Concat(pDataIN).ToArray();
            pStError = "";
            return pDataIN.Length;
        }

        public object AS_GetProviderNames()
        {
            Recibir("AS_GetProviderNames");
            return string.Join(",", Proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            RecibirProveedor("AS_GetParams", ProviderName, OwnerData);
            return ProviderName;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecibirProveedor("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Count;
            return string.Join("|", new object[] { CommandText }.Concat(Params));
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            byte[] datos = Delta as byte[];
            RecibirProveedor("AS_ApplyUpdates", ProviderName, "Delta de " + (datos != null ? datos.Length : Convert.ToString(Delta).Length),
                MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            RecibirProveedor("AS_DataRequest", ProviderName, Data);
            return string.Join("|", Data);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            RecibirProveedor("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            RecibirProveedor("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Params = CommandText;
        }
    }
}
