using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmSsghoBD.Tests
{
    /// <summary>
    /// The rules that the jobs rest on: what KNmSsgho sends for COM's values, and how it reports
    /// server faults and refused logins.
    /// </summary>
    public class ReglasTests : ConSalida, IClassFixture<Servidor>, IDisposable
    {
        readonly Servidor anfitrion;
        readonly KNmSsgho servidor;
        object owner = "dueño";

        public ReglasTests(Servidor anfitrion)
        {
            this.anfitrion = anfitrion;
            servidor = anfitrion.Conectar();
        }

        public void Dispose()
        {
            servidor.Dispose();
        }

        [Fact]
        public void DBNull_se_envia_como_un_texto_vacio()
        {
            object datos;
            Assert.Equal(1, servidor.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, datos);
            // Data is logged spread out after the provider name, so "Nomina, " followed by nothing
            // means one empty string was sent.
            Assert.Equal("", servidor.AS_DataRequest("Nomina", DBNull.Value));
            Assert.Contains("AS_DataRequest(Nomina, )", Salida.ToString());
        }

        [Fact]
        public void AS_GetRecords_arma_los_parametros_y_limpia_Params()
        {
            int registros;
            object parametros = DBNull.Value;
            Assert.Equal("|", servidor.AS_GetRecords("Nomina", 1, out registros, 0, null, ref parametros, ref owner));
            Assert.Contains("AS_GetRecords(Nomina, 1, 0, , {}, dueño)", Salida.ToString());
            // Params comes back as an empty string whatever was passed in: DBNull here and 9
            // below.
            Assert.Equal("", parametros);
            parametros = 9;
            Assert.Equal("sel|9", servidor.AS_GetRecords("Nomina", 1, out registros, 0, "sel", ref parametros, ref owner));
            Assert.Equal("", parametros);
        }

        [Fact]
        public void Una_falla_del_servidor_llega_como_COMException_con_su_texto()
        {
            COMException falla = Assert.Throws<COMException>(() => servidor.AS_GetParams("Ventas", ref owner));
            Assert.Contains("Ventas", falla.Message);
            KNmSsgho sinSesion = new KNmSsgho();
            sinSesion.Set_Appserver("localhost", anfitrion.Puerto.ToString());
            falla = Assert.Throws<COMException>(() => sinSesion.BuscarFechaServidor());
            Assert.Contains("ingrese nuevamente", falla.Message);
            sinSesion.Dispose();
        }

        [Fact]
        public void ProgramLogin_rechazado_devuelve_1_con_el_texto()
        {
            object datos;
            string error;
            Assert.Equal(1, servidor.ProgramLogin(new object[] { "ana", "" }, out datos, out error));
            Assert.Contains("obligatorios", error);
        }
    }

    /// <summary>
    /// The server restarts after the login: the host is closed and a new one is opened on the same
    /// port, so the next call on the old channel fails.
    /// </summary>
    public class ReinicioTests : ConSalida, IDisposable
    {
        readonly Servidor anfitrion = new Servidor();
        readonly KNmSsgho servidor;

        public ReinicioTests()
        {
            servidor = anfitrion.Conectar();
            anfitrion.Host.Close();
            anfitrion.Abrir();
        }

        public void Dispose()
        {
            anfitrion.Dispose();
        }

        [Fact]
        public void EjecutarSQL_reconecta_repite_el_login_y_reintenta()
        {
            object datos;
            string error;
            // The retry runs on a new session whose company was never set, hence the null ahead of
            // the statement. The log must show a login with the stored credentials right before
            // the statement. \r is stripped so the check holds with either newline style.
            Assert.Equal(1, servidor.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
            Assert.Equal(new object[] { null, "select 1" }, datos);
            Assert.Contains("ProgramLogin({ana, clave})\n[ana] EjecutarSQL(select 1)", Salida.ToString().Replace("\r", ""));
            servidor.Dispose();
        }

        [Fact]
        public void Generic_no_reconecta_y_Dispose_no_lanza()
        {
            object datos;
            // No reconnect here: the fault comes out as COMException, and the call never reaches
            // the new host, so its log has no Generic.
            Assert.Throws<COMException>(() => servidor.Generic(new object[] { "a" }, out datos));
            servidor.Dispose();
            Assert.DoesNotContain("Generic", Salida.ToString());
        }
    }
}
