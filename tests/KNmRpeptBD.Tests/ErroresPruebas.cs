/*
 * Checks the component's error paths and argument conversions against an in-process server that
 * each test instance opens on its own port and closes in Dispose. Two tests restart the server
 * after connecting, so the component's session is lost, and then look at what the next call does.
 * The third checks how DBNull and a single value are passed on.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using KNmRpeptBD;
using Xunit;

namespace KNmRpeptBD.Tests
{
    /// <summary>
    /// The conversions and error paths that the jobs rest on.
    /// </summary>
    public class ErroresPruebas : IDisposable
    {
        private readonly Servidor servidor = new Servidor();

        public void Dispose()
        {
            servidor.Dispose();
        }

        [Fact]
        public void LoginRechazadoAlReconectar_SeLanzaConElTextoDelServidor()
        {
            // An empty password makes the first login fail, so the component holds credentials the
            // server rejects; after the restart the test expects that rejection text as the
            // COMException message.
            var componente = servidor.Conectar("");
            servidor.Reiniciar();
            int registros;
            object parametros = null;
            object ownerData = null;
            var ex = Assert.Throws<COMException>(() => componente.AS_GetRecords("dspNomina", -1, out registros, 0, "SELECT 1", ref parametros, ref ownerData));
            Assert.Equal("Usuario o clave vacios", ex.Message);
        }

        [Fact]
        public void AS_Execute_NoSeReintentaTrasPerderLaConexion()
        {
            var componente = servidor.Conectar();
            servidor.Reiniciar();
            object parametros = null;
            object ownerData = null;
            // Capturar collects what the server prints during the call; neither AS_Execute nor a
            // new ProgramLogin may appear, so the component must fail without logging in again or
            // resending the command.
            var salida = Servidor.Capturar(() => Assert.Throws<COMException>(() => componente.AS_Execute("dspNomina", "CERRAR", ref parametros, ref ownerData)));
            Assert.DoesNotContain("AS_Execute", salida);
            Assert.DoesNotContain("ProgramLogin", salida);
        }

        [Fact]
        public void DBNullYValorUnico_SeEnvianComoArreglo()
        {
            var componente = servidor.Conectar();
            int registros;
            object ownerData = null;
            object parametros = DBNull.Value;
            var paquete = componente.AS_GetRecords("dspNomina", -1, out registros, 0, null, ref parametros, ref ownerData);
            // A null command and DBNull parameters give provider, empty command and one empty
            // parameter, with a count of 1, so the server received a one-element parameter list.
            Assert.Equal("dspNomina||", Encoding.UTF8.GetString((byte[])paquete));
            Assert.Equal(1, registros);
            parametros = 5;
            paquete = componente.AS_GetRecords("dspNomina", -1, out registros, 0, "SELECT 5", ref parametros, ref ownerData);
            Assert.Equal("dspNomina|SELECT 5|5", Encoding.UTF8.GetString((byte[])paquete));

            object datosSal;
            // Generic with DBNull also reaches the server as one empty element, so the code is 1
            // and the echo is a single empty string; AS_DataRequest gives only the provider and
            // colon for the same reason.
            Assert.Equal(1, componente.Generic(DBNull.Value, out datosSal));
            Assert.Equal(new object[] { "" }, datosSal);
            Assert.Equal("dspNomina:", componente.AS_DataRequest("dspNomina", DBNull.Value));
        }
    }
}
