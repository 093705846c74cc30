/*
 * Exposes a sessionful WCF service to COM clients. Each public method forwards to the same-named
 * operation on IKNmRpeptWCF, turns COM values such as DBNull and boxed arrays into the typed
 * arrays the contract expects, and reports service errors as COMException. Set_Appserver must run
 * first, since it creates the channel and records the server and port; ProgramLogin then records
 * its input. With those stored values, InicializaServer can rebuild the channel and log in again
 * when some methods catch a lost connection (AS_GetRecords also on a timeout), after which the
 * call is retried once. Dispose closes or aborts whatever channel is current.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using KNmRpeptBD.ServiceReference;
using Midas;

namespace KNmRpeptBD
{
    /// <summary>
    /// AutoDual also publishes the class's own members to COM; the fixed GUID and ProgId are how
    /// COM clients find and create it.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("729E7CA0-724D-495D-AEBF-52DFCCF6DC46"), ProgId("KNmRpeptBD.KNmRpept")]
    public class KNmRpept : IKactusGateway, IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs. Every forwarding method calls it inside its try block, so
        /// a call made earlier fails with a NullReferenceException that the general catch reports
        /// as a COMException.
        /// </summary>
        private IKNmRpeptWCF com;

        /// <summary>
        /// Appended to the exception type name for timeouts and, in several methods, for lost
        /// connections; a timeout in AS_DataRequest yields "System.TimeoutException" followed
        /// directly by this text, while the methods from BuscarFechaServidor onward put two spaces
        /// between them.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Input of the most recent ProgramLogin call, kept so InicializaServer can replay the same
        /// login after reconnecting.
        /// </summary>
        private object g_data_in;

        /// <summary>
        /// Receives the data returned when InicializaServer replays the login.
        /// </summary>
        private object g_data_out;

        /// <summary>
        /// Error text from a replayed login; InicializaServer throws it as the COMException message
        /// when that login returns 1.
        /// </summary>
        private string g_Txterror;

        /// <summary>
        /// Server and port from the last Set_Appserver call, reused by InicializaServer to build a
        /// new channel.
        /// </summary>
        private string g_servidor;

        private string g_puerto;

        /// <summary>
        /// Forwards a delta to the server. A dropped connection triggers one reconnect and a single
        /// retry; a failure on the retry escapes the catch block unconverted. A timeout is not
        /// retried, since the server may already have applied the delta.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                var res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null reply is handed back as DBNull.Value, which COM receives as a null
                // variant rather than an empty one.
                return res == null ? DBNull.Value : res;
            }
            catch (FaultException ex)
            {
                // A service fault is passed on with its message alone, without the type name that
                // the other branches prepend.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // InicializaServer replaces com and logs in again before the retry; if that login
                // returns 1, it throws a COMException and no retry happens.
                InicializaServer();
                var res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return res == null ? DBNull.Value : res;
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // Any other exception, such as a cast failure inside the try, becomes a
                // COMException whose message is the type name directly followed by the original
                // message.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Fetches records. A connection loss or timeout triggers one reconnect and a single retry.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command text is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull Params becomes an empty string that the next step wraps, so the service
            // receives { "" }.
            if (Params is DBNull)
            {
                Params = "";
            }
            // An array from the caller is sent as is; any single value is wrapped in a one-element
            // array to match the service signature.
            var parametros = Params is object[]
                ? (object[])Params
                : new[] { Params };
            try
            {
                var res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                // The caller's ref Params always comes back as an empty string; the array the
                // service hands back through parametros stays local.
                Params = "";
                return res;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                var res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return res;
            }
            catch (TimeoutException)
            {
                // A timeout here also reconnects and retries. Any exception the retry throws
                // leaves the catch block without conversion to COMException.
                InicializaServer();
                var res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return res;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            // The cast runs before the try block, so a Data that is neither DBNull nor an object
            // array throws InvalidCastException straight to the caller, not a COMException.
            var datos = !(Data is DBNull)
                ? (object[])Data
                : new object[] { "" };
            try
            {
                return com.AS_DataRequest(ProviderName, datos);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // This uses the same single reconnect and retry as AS_ApplyUpdates, and the
                // already converted datos is sent again.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, datos);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // After the reconnect, a failure of the retried call is not converted to
                // COMException.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // This retries once with the same ProviderName and OwnerData after
                // InicializaServer has rebuilt the channel.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row is sent as received, with no DBNull or array conversion, unlike Data in
                // AS_DataRequest.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // AS_Execute does not reconnect; a lost connection is reported as a COMException
                // carrying only its message.
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the call, even if this login fails, so a later
                // reconnect replays whatever input was given last.
                g_data_in = p_data_in;
                object[] datoSal;
                // p_data_in must be an object array or null; a DBNull or any other type fails the
                // cast and reaches the general catch, which reports only the message.
                var res = com.ProgramLogin((object[])p_data_in, out datoSal, out p_txtError);
                p_data_out = datoSal;
                return res;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // A lost connection or timeout is not thrown: the method returns 0, a boxed 0 as
                // data and the exception message as error text. InicializaServer only throws on a
                // return of 1, so a replayed login that fails this way lets the caller's retry go
                // ahead on the new channel.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            // DBNull becomes { "" }; any other non-array value fails the cast before the try and
            // escapes as an InvalidCastException.
            var datos = pDataIN is DBNull
                ? new object[] { "" }
                : (object[])pDataIN;
            try
            {
                object[] datoSal;
                var res = com.Generic(datos, out datoSal);
                pDataOUT = datoSal;
                return res;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Generic never reconnects; a lost connection and a timeout both become the type
                // name followed directly by Message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// There is no retry: every failure becomes a COMException, so callers never receive a
        /// default date.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // The same no-retry error mapping as BuscarFechaServidor applies here.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] datosSal;
                // The cast sits inside the try, so a pArrPrograma that is not an object array
                // becomes a COMException that starts with the InvalidCastException type name.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out datosSal);
                // pDataOUT is assigned only on success; every failure path throws instead.
                pDataOUT = datosSal;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The service's integer result is returned unchanged, and no reconnect is
                // attempted.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // pDataIN must be an object array; a DBNull here fails the cast and is reported
                // through the general catch.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Runs SQL on the server. A timeout is not retried, since the server may already have
        /// executed the statement.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] datosSal;
                var res = com.EjecutarSQL((object[])pDataIN, out datosSal, out pStError);
                pDataOUT = datosSal;
                return res;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // A lost connection reconnects and runs the statement once more with the same
                // pDataIN; pStError and pDataOUT then come from the retry.
                InicializaServer();
                object[] datosSal;
                var res = com.EjecutarSQL((object[])pDataIN, out datosSal, out pStError);
                pDataOUT = datosSal;
                return res;
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /// <summary>
        /// This rebuilds the channel from the stored server and port, then replays the last login.
        /// It depends on Set_Appserver and ProgramLogin having stored those values first. Because
        /// it goes through the public ProgramLogin, g_data_in is reassigned to the same input.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);

            // A return of 1 is treated as a rejected login and stops the caller's retry with the
            // server's error text.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Settings are stored before the channel is created so a later reconnect uses the same
        /// values. The previous channel is aborted before it is replaced.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;

            if (com != null) ((IClientChannel)com).Abort();

            // Each call builds a new ServiceWrapper and keeps only its Channel. Other methods cast
            // com to IClientChannel, so this channel has to implement that interface.
            com = new ServiceWrapper<IKNmRpeptWCF>(pStServidor, pStPuerto).Channel;
        }

        public void Dispose()
        {
            if (com == null) return;

            // A faulted channel is aborted, because calling Close on a faulted WCF channel throws;
            // a healthy one is closed so the session ends cleanly.
            if (((IClientChannel)com).State == CommunicationState.Faulted)
            {
                ((IClientChannel)com).Abort();
            }
            else { ((IClientChannel)com).Close(); }
        }
    }
}
