namespace KNmAjcauBD.Tests
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using System.Threading;
    using Xunit;

    /// <summary>
    /// Drives KNmAjcau as a COM caller would, against the stand-in server opened in-process on a
    /// free loopback port. The stand-in prints a line for each call it receives; the tests read
    /// those lines to see what reached it.
    /// </summary>
    public class KNmAjcauTests : IDisposable
    {
        private readonly int port;
        private readonly SlowWriter received = new SlowWriter();
        private ServiceHost host;

        public KNmAjcauTests()
        {
            // Binding to port 0 makes the system choose an unused port, and stopping the listener
            // frees that port so the ServiceHost can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            this.port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Console.SetOut(this.received);
            this.host = AppServer.Program.Open(this.port, "Clientes", "Pedidos");
        }

        public void Dispose()
        {
            // Abort ends the host without waiting for the test's open sessions to close.
            this.host.Abort();
        }

        private KNmAjcau Connect()
        {
            KNmAjcau bridge = new KNmAjcau();
            bridge.Set_Appserver("127.0.0.1", this.port.ToString());
            return bridge;
        }

        /// <summary>
        /// Holds the stand-in's reply to one operation, after that operation has run, past the
        /// one-second timeout that the bridge's channel is given here.
        /// </summary>
        private KNmAjcau TimedOutOn(string operation)
        {
            // The login happens before SlowOperation is set, so ProgramLogin itself is never
            // slowed.
            KNmAjcau bridge = this.LoggedIn();
            ((IContextChannel)typeof(KNmAjcau).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bridge)).OperationTimeout = TimeSpan.FromSeconds(1);
            this.received.SlowOperation = operation + "(";
            return bridge;
        }

        private int Count(string operation)
        {
            // Splitting on "Op(" gives one more piece than there are matches. For example,
            // "Op(1)\nOp(2)\n" splits into 3 pieces, so the count is 2.
            return this.received.ToString().Split(new[] { operation + "(" }, StringSplitOptions.None).Length - 1;
        }

        private KNmAjcau LoggedIn()
        {
            KNmAjcau bridge = this.Connect();
            object data;
            string error;
            bridge.ProgramLogin(new object[] { "admin" }, out data, out error);
            return bridge;
        }

        [Fact]
        public void ProgramLoginReturnsTheUserOrTheServersRefusal()
        {
            object data;
            string error;
            Assert.Equal(0, this.Connect().ProgramLogin(new object[] { "admin" }, out data, out error));
            Assert.Equal(new object[] { "admin" }, (object[])data);
            Assert.Equal(1, this.Connect().ProgramLogin(new object[] { "" }, out data, out error));
            Assert.Equal("ProgramLogin: no user given", error);
        }

        [Fact]
        public void GenericSendsTheArrayOrAnEmptyStringForNull()
        {
            object data;
            KNmAjcau bridge = this.LoggedIn();
            Assert.Equal(2, bridge.Generic(new object[] { "a", 1 }, out data));
            Assert.Equal(new object[] { "a", 1 }, (object[])data);
            // DBNull.Value reaches the server as a one-element array holding "", so Length gives
            // 1.
            Assert.Equal(1, bridge.Generic(DBNull.Value, out data));
            Assert.Equal(new object[] { "" }, (object[])data);
        }

        [Fact]
        public void EjecutarSQLReturnsCodeDataAndError()
        {
            object data;
            string error;
            Assert.Equal(1, this.LoggedIn().EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])data);
            Assert.Equal("", error);
            KNmAjcau timedOut = this.TimedOutOn("EjecutarSQL");
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => timedOut.EjecutarSQL(new object[] { "INSERT" }, out data, out error)).Message);
            // There are two lines: the earlier successful call and the timed-out one. The
            // timed-out call therefore reached the server once and was not sent again.
            Assert.Equal(2, this.Count("EjecutarSQL"));
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServersClock()
        {
            // The ±5 s window allows for the round trip, since server and test read the same
            // machine clock.
            Assert.InRange(this.LoggedIn().BuscarFechaServidor(), DateTime.Now.AddSeconds(-5), DateTime.Now.AddSeconds(5));
        }

        [Fact]
        public void ProgramCallsReachTheServer()
        {
            object data;
            KNmAjcau bridge = this.LoggedIn();
            bridge.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "x", "A", "admin", out data);
            Assert.Equal(new object[] { "P01", "P02" }, (object[])data);
            bridge.ActualizarSalidas("P03");
            Assert.Contains("ActualizarSalidas(P03)", this.received.ToString());
        }

        [Fact]
        public void CompanyAndReportCallsSendTheArray()
        {
            KNmAjcau bridge = this.LoggedIn();
            bridge.AsignaEmpresa(new object[] { "E1" });
            // The braces come from Show, which wraps a nested object[] in "{...}".
            Assert.Contains("AsignaEmpresa({E1})", this.received.ToString());
            Assert.Equal(3, bridge.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void ProviderReads()
        {
            KNmAjcau bridge = this.LoggedIn();
            Assert.Equal("Clientes,Pedidos", bridge.AS_GetProviderNames());
            object owner = "o";
            Assert.Equal("o", bridge.AS_GetParams("Clientes", ref owner));
            Assert.Equal("r", bridge.AS_RowRequest("Clientes", "r", 0, ref owner));
            int recsOut;
            object parameters = DBNull.Value;
            // With a null CommandText and DBNull params, the server logs CommandText as "" and
            // Params as {""}. It echoes them back, and RecsOut equals the Count of 5.
            object[] records = (object[])bridge.AS_GetRecords("Pedidos", 5, out recsOut, 0, null, ref parameters, ref owner);
            Assert.Equal(new object[] { "Pedidos", "", new object[] { "" } }, records);
            Assert.Equal(5, recsOut);
            // The ref parameter returns as "", the element of the array the server saw.
            Assert.Equal("", parameters);
            parameters = 7;
            records = (object[])bridge.AS_GetRecords("Pedidos", 1, out recsOut, 0, "cmd", ref parameters, ref owner);
            // A scalar 7 arrives at the server wrapped as a one-element array, and it is returned
            // in the third slot.
            Assert.Equal(new object[] { 7 }, records[2]);
        }

        [Fact]
        public void ProviderWrites()
        {
            KNmAjcau bridge = this.LoggedIn();
            int errorCount;
            object owner = "o";
            Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates("Clientes", "d", 0, out errorCount, ref owner));
            Assert.Equal(0, errorCount);
            object parameters = "p";
            bridge.AS_Execute("Clientes", "cmd", ref parameters, ref owner);
            Assert.Contains("AS_Execute(Clientes, cmd, p, o)", this.received.ToString());
            Assert.Equal(new object[] { "" }, bridge.AS_DataRequest("Clientes", DBNull.Value));
            KNmAjcau timedOut = this.TimedOutOn("AS_ApplyUpdates");
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => timedOut.AS_ApplyUpdates("Clientes", "d", 0, out errorCount, ref owner)).Message);
            Assert.Equal(2, this.Count("AS_ApplyUpdates"));
        }

        [Fact]
        public void ADroppedConnectionIsRetriedOnlyWhereTheCodeSaysSo()
        {
            KNmAjcau retried = this.LoggedIn();
            KNmAjcau notRetried = this.LoggedIn();
            // The host is closed first so that the same port is free for the new host. Both
            // bridges keep channels to the old host.
            this.host.Close();
            // This reassigns the field so that Dispose aborts the new host.
            this.host = AppServer.Program.Open(this.port, "Clientes", "Pedidos");
            int recsOut;
            object parameters = "p";
            object owner = null;
            object[] records = (object[])retried.AS_GetRecords("Clientes", 2, out recsOut, 0, "cmd", ref parameters, ref owner);
            Assert.Equal("Clientes", records[0]);
            // The count is three because both bridges logged in once, and one more login came from
            // the retried AS_GetRecords against the new host. The shared writer logs both hosts.
            Assert.Equal(3, this.Count("ProgramLogin"));
            object data;
            // The other bridge's Generic on its broken channel ends in the exception, with the
            // message text asserted below.
            COMException exception = Assert.Throws<COMException>(() => notRetried.Generic(new object[] { 1 }, out data));
            Assert.Contains("El tiempo de inactividad ha sido superado", exception.Message);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            KNmAjcau bridge = this.LoggedIn();
            bridge.Dispose();
            object data;
            COMException exception = Assert.Throws<COMException>(() => bridge.Generic(new object[] { 1 }, out data));
            // Calls after Dispose fail with a COMException whose message names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", exception.Message);
        }

        [Fact]
        public void ErrorsReachTheCallerAsCOMExceptions()
        {
            object data;
            string error;
            Assert.Contains("the session has not logged in", Assert.Throws<COMException>(() => this.Connect().BuscarFechaServidor()).Message);
            KNmAjcau bridge = this.LoggedIn();
            object owner = null;
            Assert.Contains("unknown provider Nadie", Assert.Throws<COMException>(() => bridge.AS_GetParams("Nadie", ref owner)).Message);
            // A plain string in place of an array gives a message naming InvalidCastException.
            Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => bridge.EjecutarSQL("x", out data, out error)).Message);
            Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => bridge.GenerarRMT("x")).Message);
            this.host.Close();
            // With the host closed, ProgramLogin still returns 0. It gives 0 as data, and the
            // failure shows only in a non-empty error string.
            Assert.Equal(0, bridge.ProgramLogin(new object[] { "admin" }, out data, out error));
            Assert.Equal(0, data);
            Assert.False(string.IsNullOrEmpty(error));
        }
    }

    /// <summary>
    /// Keeps what the stand-in prints, and sleeps after the line of the slow operation.
    /// </summary>
    internal class SlowWriter : StringWriter
    {
        /// <summary>
        /// Null means no delay. Once set, every later line for that operation stalls, not only the
        /// first.
        /// </summary>
        public string SlowOperation;

        public override void WriteLine(string value)
        {
            base.WriteLine(value);
            if (this.SlowOperation != null && value.StartsWith(this.SlowOperation))
            {
                Thread.Sleep(1500);
            }
        }
    }
}
