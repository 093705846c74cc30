// Stand-in for the application server: every answer is computed from the call it receives, one
// instance per session. It is not the real server.
using System;
using System.Linq;
using System.ServiceModel;
using System.Text;
using KNmRpeptBD.ServiceReference;

namespace KNmRpeptWCF
{
    /// <summary>
    /// Mono's service sends a fault's own message only when exception details are included.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorAplicacion : IKNmRpeptWCF
    {
        private static readonly string[] Proveedores = { "dspEmpleados", "dspNomina", "dspEmpresas" };

        /// <summary>
        /// The user of this session; null until a login is accepted.
        /// </summary>
        private string usuario;

        /// <summary>
        /// Writes the call to the standard output and faults it when the session has not logged in
        /// or, where one is given, the provider is unknown.
        /// </summary>
        private void Registrar(string operacion, string proveedor, params object[] datos)
        {
            Console.WriteLine(operacion + "(" + string.Join(", ", new object[] { proveedor }.Concat(datos).Where(d => d != null)) + ")");
            if (usuario == null)
            {
                throw new FaultException("Sesion no iniciada: " + operacion);
            }
            if (proveedor != null && !Proveedores.Contains(proveedor))
            {
                throw new FaultException("Proveedor desconocido: " + proveedor);
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin(" + pDataIN[0] + ")");
            if (string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave vacios";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", null, pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor", null);
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", null, pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", null, pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray());
            pDataOUT = pArrPrograma.Select(p => (object)(pStParams + "\\" + p + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", null, pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", null, pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL", null, pDataIN);
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pDataOUT = new object[0];
                pStError = "Sentencia vacia";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            ErrorCount = 0;
            OwnerData = ProviderName;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            var parametros = string.Join("|", Params);
            Registrar("AS_GetRecords", ProviderName, CommandText, parametros);
            RecsOut = Params.Length;
            OwnerData = ProviderName;
            return Encoding.UTF8.GetBytes(ProviderName + "|" + CommandText + "|" + parametros);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest", ProviderName, Data);
            return ProviderName + ":" + string.Join(";", Data);
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames", null);
            return string.Join(";", Proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", ProviderName);
            OwnerData = ProviderName;
            return "@" + ProviderName.Substring(3);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", ProviderName, Row, RequestType);
            OwnerData = ProviderName;
            return ProviderName + ":" + RequestType + ":" + Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", ProviderName, CommandText);
            if (string.IsNullOrEmpty(CommandText))
            {
                throw new FaultException("Comando vacio");
            }
            Params = "Ejecutado: " + CommandText;
            OwnerData = ProviderName;
        }
    }
}
