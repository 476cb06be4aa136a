using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the channel to the application server's service T, at net.tcp://{valueA}:{valueB}/
    /// followed by the name of T. valueA is the server's host name and valueB its port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private T channel;

        public ServiceWrapper(string valueA, string valueB)
        {
            // The contract requires a session, which net.tcp gives.
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
            this.channel = factory.CreateChannel();
        }

        public T Channel
        {
            get { return this.channel; }
        }
    }
}
