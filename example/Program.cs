/*
 * Runs one session against the application server through the component's two COM interfaces. It
 * points the component at a host and port and logs in. Only after a zero login code does it ask
 * for the server date, send the remaining arguments to Generic, list the providers and read
 * records from the first one. Each result goes to the standard output. The component is disposed
 * on both return paths, and the exit code is 1 for a rejected login and 0 otherwise.
 */
using System;
using System.Linq;
using System.Text;
using KNmRpeptBD;
using Midas;

namespace Example
{
    /// <summary>
    /// Does the desktop client's part: creates KNmRpept and uses it only through its COM interfaces.
    /// Arguments: host, port, user, password, then the values sent to Generic.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            using (var componente = new KNmRpept())
            {
                IKactusGateway gateway = componente;
                IAppServer proveedor = componente;
                gateway.Set_Appserver(args[0], args[1]);

                object datosSal;
                string error;
                var codigo = gateway.ProgramLogin(new object[] { args[2], args[3] }, out datosSal, out error);
                Console.WriteLine("ProgramLogin: " + codigo + " " + error);
                if (codigo != 0)
                {
                    return 1;
                }
                Console.WriteLine("BuscarFechaServidor: " + gateway.BuscarFechaServidor());

                // Arguments from the fifth on become the Generic input; with exactly four
                // arguments that input is an empty array.
                codigo = gateway.Generic(args.Skip(4).ToArray<object>(), out datosSal);
                Console.WriteLine("Generic: " + codigo + " " + string.Join(" ", (object[])datosSal));

                var proveedores = (string)proveedor.AS_GetProviderNames();
                Console.WriteLine("AS_GetProviderNames: " + proveedores);

                int registros;
                object parametros = DBNull.Value;
                object ownerData = null;
                // Split(';')[0] picks the first provider name; a list without ';' is used whole.
                var paquete = proveedor.AS_GetRecords(proveedores.Split(';')[0], -1, out registros, 0, "SELECT * FROM EMPLEADOS", ref parametros, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + registros + " " + Encoding.UTF8.GetString((byte[])paquete));
                return 0;
            }
        }
    }
}
