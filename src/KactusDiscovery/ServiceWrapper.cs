using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the channel of contract T to the application server. valueA is the server's host
    /// name and valueB its TCP port; the service listens at net.tcp://valueA:valueB/{name of T}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            string direccion = string.Format("net.tcp://{0}:{1}/{2}", valueA, valueB, typeof(T).Name);
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(direccion));
            TiposConocidos.Aplicar(factory.Endpoint);
            Channel = factory.CreateChannel();
        }
    }
}
