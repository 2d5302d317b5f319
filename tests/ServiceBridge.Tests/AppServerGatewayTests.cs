using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using ServiceBridge;
using Xunit;

namespace ServiceBridge.Tests
{
    public class AppServerGatewayTests : IDisposable
    {
        private const int Port = 8623;
        private ServiceHost host = AppServerService.Open(Port, "KNmRnoccWCF");
        private AppServerGateway gateway = new AppServerGateway();

        public void Dispose()
        {
            gateway.Dispose();
            host.Close();
        }

        private int Login(string password, out object dataOut, out string error)
        {
            gateway.Set_Appserver("localhost:" + Port, "KNmRnoccWCF");
            return gateway.ProgramLogin(new object[] { "ana", password }, out dataOut, out error);
        }

        [Fact]
        public void LogsIn()
        {
            Assert.Equal(0, Login("clave", out object dataOut, out string error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
        }
    }
}
