using System;
using System.IO;
using System.ServiceModel;
using System.Threading;
using KNmRpeptBD;

// Mono's configuration reading is not safe when two hosts open at once, and the servers share the
// standard output, so the test classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace KNmRpeptBD.Tests
{
    /// <summary>
    /// The stand-in's service hosted in-process on a localhost port of its own.
    /// </summary>
    internal sealed class Servidor : IDisposable
    {
        private static int ultimoPuerto = 18600;

        public readonly string Puerto = Interlocked.Increment(ref ultimoPuerto).ToString();

        private ServiceHost host;

        public Servidor()
        {
            host = KNmRpeptWCF.Program.Abrir(int.Parse(Puerto));
        }

        /// <summary>
        /// Creates KNmRpept as a caller does, points it at this server and logs in.
        /// </summary>
        public KNmRpept Conectar(string clave = "clave")
        {
            var componente = new KNmRpept();
            componente.Set_Appserver("localhost", Puerto);
            object datosSal;
            string error;
            componente.ProgramLogin(new object[] { "usuario", clave }, out datosSal, out error);
            return componente;
        }

        /// <summary>
        /// Closes the host and opens it again at the same address, so every session is lost.
        /// </summary>
        public void Reiniciar()
        {
            host.Close();
            host = KNmRpeptWCF.Program.Abrir(int.Parse(Puerto));
        }

        /// <summary>
        /// What the server wrote to the standard output during the call.
        /// </summary>
        public static string Capturar(Action llamada)
        {
            var anterior = Console.Out;
            var escritor = new StringWriter();
            Console.SetOut(escritor);
            try
            {
                llamada();
            }
            finally
            {
                Console.SetOut(anterior);
            }
            return escritor.ToString();
        }

        public void Dispose()
        {
            host.Close();
        }
    }
}
