using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the channel to the application server's service T, at net.tcp://{host}:{port}/
    /// followed by the name of T.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private T channel;

        public ServiceWrapper(string host, string port)
        {
            // The contract requires a session, which net.tcp gives.
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name));
            this.channel = factory.CreateChannel();
        }

        public T Channel
        {
            get { return this.channel; }
        }
    }
}
