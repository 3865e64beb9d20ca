using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using AppServer;
using KNmSsghoBD;
using Xunit;

// The tests read the stand-in's log from Console.Out, which is one for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KNmSsghoBD.Tests
{
    /// <summary>
    /// Opens the stand-in application server in-process, on a free loopback port of its own.
    /// </summary>
    public class Servidor : IDisposable
    {
        public readonly int Puerto;
        public ServiceHost Host;

        public Servidor()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            Abrir();
        }

        public void Abrir()
        {
            Host = ServidorAplicacion.Abrir(Puerto, "Empleados", "Nomina");
        }

        /// <summary>
        /// Creates KNmSsgho and logs in as a COM caller does.
        /// </summary>
        public KNmSsgho Conectar()
        {
            object datos;
            string error;
            KNmSsgho servidor = new KNmSsgho();
            servidor.Set_Appserver("localhost", Puerto.ToString());
            servidor.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error);
            return servidor;
        }

        public void Dispose()
        {
            Host.Close();
        }
    }

    /// <summary>
    /// Captures Console.Out, where the stand-in prints each call it receives.
    /// </summary>
    public abstract class ConSalida
    {
        protected readonly StringWriter Salida = new StringWriter();

        protected ConSalida()
        {
            Console.SetOut(Salida);
        }
    }
}
