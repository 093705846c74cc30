using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the session channel to the application server: valueA is the server's host name and
    /// valueB its port, so the contract T is reached at net.tcp://valueA:valueB/{name of T} over
    /// a NetTcpBinding without security.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// The channel created by the factory; it connects when it is created.
        /// </summary>
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var direccion = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name);
            var fabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), direccion);
            Channel = fabrica.CreateChannel();
        }
    }
}
