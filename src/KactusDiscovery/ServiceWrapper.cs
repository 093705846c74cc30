using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the session channel to the application server: the contract T is reached at
    /// net.tcp://servidor:puerto/{name of T} over a NetTcpBinding without security.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// The channel created by the factory; it connects when it is created.
        /// </summary>
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string puerto)
        {
            var direccion = new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/" + typeof(T).Name);
            var fabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), direccion);
            Channel = fabrica.CreateChannel();
        }
    }
}
