/*
 * Exercises each call of the component against an in-process server, one per test instance,
 * created by the field initializer and closed in Dispose. Most tests log in through
 * Servidor.Conectar, make one call and compare the result with what the server computes from its
 * inputs, so each expected value traces back to the arguments. Three tests restart the server to
 * drop the session: one expects a read to be repeated after a new login, and two expect
 * data-changing calls to fail without reaching the server again.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using KNmRpeptBD;
using Xunit;

namespace KNmRpeptBD.Tests
{
    /// <summary>
    /// One test for each job of the component, against the stand-in of the application server.
    /// </summary>
    public class TrabajosPruebas : IDisposable
    {
        private readonly Servidor servidor = new Servidor();

        public void Dispose()
        {
            servidor.Dispose();
        }

        [Fact]
        public void Set_Appserver_ConectaYAntesTodaLlamadaFalla()
        {
            var componente = new KNmRpept();
            object datosSal;
            string error;
            // Before Set_Appserver the test expects a login, a plain call and a provider call all
            // to throw a COMException.
            Assert.Throws<COMException>(() => componente.ProgramLogin(new object[] { "usuario", "clave" }, out datosSal, out error));
            Assert.Throws<COMException>(() => componente.Generic(DBNull.Value, out datosSal));
            Assert.Throws<COMException>(() => componente.AS_GetProviderNames());

            componente.Set_Appserver("localhost", servidor.Puerto);
            Assert.Equal(0, componente.ProgramLogin(new object[] { "usuario", "clave" }, out datosSal, out error));
            Assert.Equal(new object[] { "usuario" }, datosSal);
        }

        [Fact]
        public void ProgramLogin_RechazadoDevuelveUnoYElTextoDelServidor()
        {
            var componente = new KNmRpept();
            componente.Set_Appserver("localhost", servidor.Puerto);
            object datosSal;
            string error;
            // The server rejects an empty password with code 1; the test expects that code and the
            // server's text back as return value and out string, not as an exception.
            Assert.Equal(1, componente.ProgramLogin(new object[] { "usuario", "" }, out datosSal, out error));
            Assert.Equal("Usuario o clave vacios", error);
        }

        [Fact]
        public void Generic_DevuelveCodigoYDatos()
        {
            object datosSal;
            // The server returns the input length as the code and echoes the input, so two
            // elements give 2 and the same values back.
            Assert.Equal(2, servidor.Conectar().Generic(new object[] { "uno", 2 }, out datosSal));
            Assert.Equal(new object[] { "uno", 2 }, datosSal);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaHoraDelServidor()
        {
            var antes = DateTime.Now;
            var fecha = servidor.Conectar().BuscarFechaServidor();
            // The server reads its clock between the two local reads, so with the server
            // in-process the date falls in that range.
            Assert.InRange(fecha, antes, DateTime.Now);
        }

        [Fact]
        public void ActualizarSalidasYAsignaEmpresa_LleganAlServidor()
        {
            var componente = servidor.Conectar();
            // Registrar prints the operation and its non-null arguments joined by ", "; the two
            // AsignaEmpresa elements are printed as separate arguments.
            Assert.Contains("ActualizarSalidas(NOM0917)", Servidor.Capturar(() => componente.ActualizarSalidas("NOM0917")));
            Assert.Contains("AsignaEmpresa(EMP42, Empresa Norte)", Servidor.Capturar(() => componente.AsignaEmpresa(new object[] { "EMP42", "Empresa Norte" })));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_UnaRutaPorPrograma()
        {
            object rutas;
            servidor.Conectar().BuscarPathProgramaArreglo(new object[] { "NOM01", "NOM02" }, "C:\\Kactus", "A", "usuario", out rutas);
            // Each name becomes the path argument, a backslash, the name and ".exe", in the same
            // order.
            Assert.Equal(new object[] { "C:\\Kactus\\NOM01.exe", "C:\\Kactus\\NOM02.exe" }, rutas);
        }

        [Fact]
        public void GenerarRMT_DevuelveElCodigoDelServidor()
        {
            Assert.Equal(3, servidor.Conectar().GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void EjecutarSQL_DevuelveCodigoDatosYError()
        {
            var componente = servidor.Conectar();
            object datosSal;
            string error;
            Assert.Equal(0, componente.EjecutarSQL(new object[] { "SELECT 1" }, out datosSal, out error));
            Assert.Equal(new object[] { "SELECT 1" }, datosSal);
            Assert.Equal(1, componente.EjecutarSQL(new object[] { "" }, out datosSal, out error));
            Assert.Equal("Sentencia vacia", error);

            // A timeout is not retried: the statement may already have run.
            servidor.Reiniciar();
            var salida = Servidor.Capturar(() => Assert.Throws<COMException>(() => componente.EjecutarSQL(new object[] { "INSERT 2" }, out datosSal, out error)));
            // Had the component resent the statement after the restart, the new server would have
            // printed INSERT 2; the capture must not contain it.
            Assert.DoesNotContain("INSERT 2", salida);
        }

        [Fact]
        public void AS_GetRecords_DevuelvePaqueteYRegistros()
        {
            int registros;
            object parametros = new object[] { "1", "2" };
            object ownerData = null;
            var paquete = servidor.Conectar().AS_GetRecords("dspNomina", -1, out registros, 0, "SELECT * FROM NOMINA", ref parametros, ref ownerData);
            // The packet is provider, command and parameters joined by "|", and the record count
            // is the number of parameters, here 2.
            Assert.Equal("dspNomina|SELECT * FROM NOMINA|1|2", Encoding.UTF8.GetString((byte[])paquete));
            Assert.Equal(2, registros);
            Assert.Equal("", parametros);
        }

        [Fact]
        public void AS_ApplyUpdates_DevuelveErroresOwnerDataYDBNull()
        {
            int errores;
            object ownerData = null;
            var componente = servidor.Conectar();
            var resultado = componente.AS_ApplyUpdates("dspNomina", new byte[] { 1, 2 }, 0, out errores, ref ownerData);
            // The server returns null; the test expects the component to give back the
            // DBNull.Value instance itself, along with the error count and owner data the server
            // set.
            Assert.Same(DBNull.Value, resultado);
            Assert.Equal(0, errores);
            Assert.Equal("dspNomina", ownerData);

            // A timeout is not retried: the delta may already have been applied.
            servidor.Reiniciar();
            var salida = Servidor.Capturar(() => Assert.Throws<COMException>(() => componente.AS_ApplyUpdates("dspEmpresas", new byte[] { 3 }, 0, out errores, ref ownerData)));
            // A resent delta would put dspEmpresas in the server's log line; it must not appear.
            Assert.DoesNotContain("dspEmpresas", salida);
        }

        [Fact]
        public void AS_DataRequest_DevuelveLaRespuesta()
        {
            Assert.Equal("dspNomina:a;b", servidor.Conectar().AS_DataRequest("dspNomina", new object[] { "a", "b" }));
        }

        [Fact]
        public void AS_GetProviderNames_DevuelveLaLista()
        {
            Assert.Equal("dspEmpleados;dspNomina;dspEmpresas", servidor.Conectar().AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetParams_DevuelveParametrosYOwnerData()
        {
            object ownerData = null;
            // The server returns "@" plus the provider name from its fourth character on, so
            // dspEmpleados gives @Empleados.
            Assert.Equal("@Empleados", servidor.Conectar().AS_GetParams("dspEmpleados", ref ownerData));
            Assert.Equal("dspEmpleados", ownerData);
        }

        [Fact]
        public void AS_RowRequest_DevuelveLaRespuestaDeLaFila()
        {
            object ownerData = null;
            Assert.Equal("dspNomina:2:fila7", servidor.Conectar().AS_RowRequest("dspNomina", "fila7", 2, ref ownerData));
            Assert.Equal("dspNomina", ownerData);
        }

        [Fact]
        public void AS_Execute_DevuelveParamsYOwnerData()
        {
            object parametros = null;
            object ownerData = null;
            servidor.Conectar().AS_Execute("dspNomina", "CERRAR PERIODO", ref parametros, ref ownerData);
            Assert.Equal("Ejecutado: CERRAR PERIODO", parametros);
            Assert.Equal("dspNomina", ownerData);
        }

        [Fact]
        public void Reconexion_RehaceElCanalRepiteElLoginYReintenta()
        {
            var componente = servidor.Conectar();
            servidor.Reiniciar();
            int registros;
            object parametros = "9";
            object ownerData = null;
            // The test expects the component to open a new channel, log in again and repeat the
            // read, so the packet still carries the single parameter 9.
            var paquete = componente.AS_GetRecords("dspNomina", -1, out registros, 0, "SELECT 2", ref parametros, ref ownerData);
            Assert.Equal("dspNomina|SELECT 2|9", Encoding.UTF8.GetString((byte[])paquete));
        }

        [Fact]
        public void ErrorDelServidor_LlegaComoCOMExceptionConSuMensaje()
        {
            var componente = new KNmRpept();
            componente.Set_Appserver("localhost", servidor.Puerto);
            // Without a login, Registrar faults with "Sesion no iniciada: " plus the operation;
            // the test expects that text as the COMException message.
            Assert.Equal("Sesion no iniciada: BuscarFechaServidor", Assert.Throws<COMException>(() => componente.BuscarFechaServidor()).Message);
            object ownerData = null;
            Assert.Equal("Sesion no iniciada: AS_GetParams", Assert.Throws<COMException>(() => componente.AS_GetParams("dspNomina", ref ownerData)).Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            var componente = servidor.Conectar();
            componente.Dispose();
            Assert.Throws<COMException>(() => componente.BuscarFechaServidor());
        }
    }
}
