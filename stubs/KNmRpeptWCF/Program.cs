// Stand-in for the application server: hosts ServidorAplicacion on net.tcp at the address that
// ServiceWrapper builds. It is not the real server.
using System;
using System.ServiceModel;
using System.Threading;
using KNmRpeptBD.ServiceReference;

namespace KNmRpeptWCF
{
    public static class Program
    {
        /// <summary>
        /// Opens the host at net.tcp://localhost:{puerto}/IKNmRpeptWCF; the tests host it in-process.
        /// </summary>
        public static ServiceHost Abrir(int puerto)
        {
            var host = new ServiceHost(typeof(ServidorAplicacion));
            host.AddServiceEndpoint(typeof(IKNmRpeptWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/IKNmRpeptWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            var host = Abrir(int.Parse(args[0]));
            Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
