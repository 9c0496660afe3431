using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the channel of contract T to the application server. servidor is the server's host
    /// name and puerto its TCP port; the service listens at net.tcp://servidor:puerto/{name of T}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string puerto)
        {
            string direccion = string.Format("net.tcp://{0}:{1}/{2}", servidor, puerto, typeof(T).Name);
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(direccion));
            TiposConocidos.Aplicar(factory.Endpoint);
            Channel = factory.CreateChannel();
        }
    }
}
