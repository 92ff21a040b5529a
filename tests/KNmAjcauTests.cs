namespace KNmAjcauBD.Tests
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.ServiceModel;
    using Xunit;

    /// <summary>
    /// Drives KNmAjcau as a COM caller would, against the stand-in server opened in-process on a
    /// free loopback port.
    /// </summary>
    public class KNmAjcauTests : IDisposable
    {
        private readonly int port;
        private ServiceHost host;

        public KNmAjcauTests()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            this.port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            this.host = AppServer.Program.Open(this.port, "Clientes", "Pedidos");
        }

        public void Dispose()
        {
            this.host.Close();
        }

        private KNmAjcau Connect()
        {
            KNmAjcau bridge = new KNmAjcau();
            bridge.Set_Appserver("127.0.0.1", this.port.ToString());
            return bridge;
        }

        [Fact]
        public void ProgramLoginReturnsTheUser()
        {
            object data;
            string error;
            Assert.Equal(0, this.Connect().ProgramLogin(new object[] { "admin" }, out data, out error));
            Assert.Equal(new object[] { "admin" }, (object[])data);
        }
    }
}
