using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a session channel of contract T to the application server at host servidor, TCP port
    /// puerto. Each construction makes a new channel, and its factory is aborted when the channel
    /// is closed or aborted.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string servidor, string puerto)
        {
            ChannelFactory<T> fabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/" + typeof(T).Name));
            Channel = fabrica.CreateChannel();
            ((ICommunicationObject)Channel).Closed += delegate { fabrica.Abort(); };
        }

        public T Channel { get; private set; }
    }
}
