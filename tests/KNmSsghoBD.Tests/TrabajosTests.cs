using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmSsghoBD.Tests
{
    /// <summary>
    /// One test for each job of KNmSsgho, called as a COM caller does.
    /// </summary>
    public class TrabajosTests : ConSalida, IClassFixture<Servidor>, IDisposable
    {
        readonly Servidor anfitrion;
        readonly KNmSsgho servidor;
        /// <summary>
        /// Checked after the calls to show that OwnerData comes back unchanged.
        /// </summary>
        object owner = "dueño";

        public TrabajosTests(Servidor anfitrion)
        {
            this.anfitrion = anfitrion;
            servidor = anfitrion.Conectar();
        }

        public void Dispose()
        {
            servidor.Dispose();
        }

        [Fact]
        public void ProgramLogin_acepta_al_usuario()
        {
            object datos;
            string error;
            int resultado = servidor.ProgramLogin(new object[] { "luis", "clave" }, out datos, out error);
            Assert.Equal(0, resultado);
            Assert.Equal("", error);
            Assert.Equal("luis", ((object[])datos)[0]);
            // The second element is the session id taken from OperationContext; only that it is
            // not empty is checked.
            Assert.NotEmpty((string)((object[])datos)[1]);

            // A repeated Set_Appserver releases the channel that it replaces.
            FieldInfo campo = typeof(KNmSsgho).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance);
            // Reads the private field com to get the current channel, which must be Closed once
            // Set_Appserver replaces it.
            IClientChannel anterior = (IClientChannel)campo.GetValue(servidor);
            servidor.Set_Appserver("localhost", anfitrion.Puerto.ToString());
            Assert.Equal(CommunicationState.Closed, anterior.State);
        }

        [Fact]
        public void Generic_devuelve_los_datos()
        {
            object datos;
            Assert.Equal(2, servidor.Generic(new object[] { "a", 7 }, out datos));
            Assert.Equal(new object[] { "a", 7 }, datos);
        }

        [Fact]
        public void BuscarFechaServidor_devuelve_la_fecha()
        {
            Assert.InRange(servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_llega_con_el_usuario()
        {
            servidor.ActualizarSalidas("NOM01");
            // "[ana]" in the log shows that the call ran in the session Conectar logged in.
            Assert.Contains("[ana] ActualizarSalidas(NOM01)", Salida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_devuelve_las_rutas()
        {
            object datos;
            servidor.BuscarPathProgramaArreglo(new object[] { "NOM01", "NOM02" }, "-p", "A", "ana", out datos);
            Assert.Equal(new object[] { "NOM01.exe -p", "NOM02.exe -p" }, datos);
        }

        [Fact]
        public void GenerarRMT_cuenta_los_datos()
        {
            Assert.Equal(3, servidor.GenerarRMT(new object[] { "x", 1, 2 }));
            Assert.Contains("GenerarRMT(x, 1, 2)", Salida.ToString());
        }

        [Fact]
        public void AsignaEmpresa_cambia_la_empresa_de_la_sesion()
        {
            object datos;
            string error;
            // The company is held in the server session, so EjecutarSQL on the same KNmSsgho gets
            // E42 as the first element of its answer.
            servidor.AsignaEmpresa(new object[] { "E42" });
            servidor.EjecutarSQL(new object[] { "select 1" }, out datos, out error);
            Assert.Equal("E42", ((object[])datos)[0]);
        }

        [Fact]
        public void EjecutarSQL_envia_la_sentencia()
        {
            object datos;
            string error;
            Assert.Equal(2, servidor.EjecutarSQL(new object[] { "select 1", 5 }, out datos, out error));
            Assert.Equal(new object[] { null, "select 1", 5 }, datos);
            Assert.Equal("", error);
        }

        [Fact]
        public void AS_GetProviderNames_lista_los_proveedores()
        {
            Assert.Equal("Empleados,Nomina", servidor.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetParams_nombra_al_proveedor()
        {
            Assert.Equal("Nomina", servidor.AS_GetParams("Nomina", ref owner));
            Assert.Equal("dueño", owner);
        }

        [Fact]
        public void AS_GetRecords_envia_comando_y_parametros()
        {
            int registros;
            object parametros = new object[] { 1, "x" };
            // Params {1, "x"} follows the command: "sel|1|x". RecsOut echoes the Count of 5, and
            // Params comes back as an empty string.
            Assert.Equal("sel|1|x", servidor.AS_GetRecords("Nomina", 5, out registros, 0, "sel", ref parametros, ref owner));
            Assert.Equal(5, registros);
            Assert.Equal("", parametros);
            Assert.Equal("dueño", owner);
        }

        [Fact]
        public void AS_ApplyUpdates_sin_errores_devuelve_DBNull()
        {
            int errores;
            Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("Nomina", new byte[] { 1, 2, 3 }, 0, out errores, ref owner));
            Assert.Equal(0, errores);
            Assert.Contains("AS_ApplyUpdates(Nomina, Delta de 3, 0, dueño)", Salida.ToString());
        }

        [Fact]
        public void AS_DataRequest_envia_los_datos()
        {
            Assert.Equal("a|2", servidor.AS_DataRequest("Nomina", new object[] { "a", 2 }));
        }

        [Fact]
        public void AS_RowRequest_devuelve_la_fila()
        {
            Assert.Equal("fila", servidor.AS_RowRequest("Nomina", "fila", 1, ref owner));
            Assert.Equal("dueño", owner);
        }

        [Fact]
        public void AS_Execute_devuelve_el_comando_en_Params()
        {
            object parametros = "p";
            servidor.AS_Execute("Nomina", "borrar", ref parametros, ref owner);
            Assert.Equal("borrar", parametros);
            Assert.Contains("AS_Execute(Nomina, borrar, p, dueño)", Salida.ToString());
        }

        [Fact]
        public void Dispose_cierra_el_canal()
        {
            servidor.Dispose();
            // After Dispose, a call fails with COMException rather than a WCF exception.
            Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
        }
    }
}
