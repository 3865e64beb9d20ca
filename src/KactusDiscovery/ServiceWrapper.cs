using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a session channel of contract T to the application server at host valueA, TCP port
    /// valueB. Each construction makes a new channel, and its factory is aborted when the channel
    /// is closed or aborted.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> fabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
            Channel = fabrica.CreateChannel();
            ((ICommunicationObject)Channel).Closed += delegate { fabrica.Abort(); };
        }

        public T Channel { get; private set; }
    }
}
