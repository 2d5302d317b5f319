/*
 * Builds a WCF channel of contract T over net.tcp with transport security to address/service and
 * keeps it in Channel.
 */
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string address, string service)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), new EndpointAddress("net.tcp://" + address + "/" + service));
            Channel = factory.CreateChannel();
        }
    }
}
