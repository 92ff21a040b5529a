namespace KactusDiscovery
{
    using System.ServiceModel;

    /// <summary>
    /// Opens a WCF channel of contract T to the application server at net.tcp://server:port/.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string server, string port)
        {
            // The contract requires sessions, which net.tcp carries.
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + server + ":" + port + "/"));
            OperationKnownTypesBehavior.Apply(factory.Endpoint);
            this.Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
