using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a session channel of contract T to the report service at net.tcp://{server}/{service}.
    /// server is the host and port, for example "localhost:8523"; service is the service's name on
    /// that host, for example "ReportService".
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; }

        public ServiceWrapper(string server, string service)
        {
            var _factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + server + "/" + service));
            KnownTypesBehavior.Apply(_factory.Endpoint.Contract);
            Channel = _factory.CreateChannel();
        }
    }
}
