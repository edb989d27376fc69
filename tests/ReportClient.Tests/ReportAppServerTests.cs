using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using ReportServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ReportClient.Tests
{
    /// <summary>
    /// Each test opens the stand-in report service on a free loopback port and calls it through
    /// ReportAppServer as a COM client does.
    /// </summary>
    public class ReportAppServerTests : IDisposable
    {
        const string Service = "ReportService";
        readonly string server;
        readonly ReportAppServer client = new ReportAppServer();
        /// <summary>
        /// Not readonly because Drop replaces it with a new host on the same address.
        /// </summary>
        ServiceHost host;

        public ReportAppServerTests()
        {
            // Port 0 lets the OS pick a free port; the listener stops so the service can bind that
            // port.
            var _listener = new TcpListener(IPAddress.Loopback, 0);
            _listener.Start();
            server = "localhost:" + ((IPEndPoint)_listener.LocalEndpoint).Port;
            _listener.Stop();
            // Received and Delay are static and would otherwise carry over from the previous test.
            lock (ReportService.Received)
                ReportService.Received.Clear();
            ReportService.Delay = TimeSpan.Zero;
            // With these two providers, AS_GetProviderNames answers "Empleados,Nomina" and any
            // other provider name faults as unknown.
            host = ReportService.Open(Address, "Empleados", "Nomina");
        }

        string Address => "net.tcp://" + server + "/" + Service;

        public void Dispose()
        {
            client.Dispose();
            host.Close();
        }

        int Login(params object[] login)
        {
            client.Set_Appserver(server, Service);
            return client.ProgramLogin(login, out object _, out string _);
        }

        /// <summary>
        /// Drops the connection: the host closes after the login and opens again on the address.
        /// </summary>
        void Drop()
        {
            host.Close();
            // A new host creates new ReportService instances whose login is null, so the
            // server-side login is lost and only a replayed ProgramLogin lets provider calls
            // through.
            host = ReportService.Open(Address, "Empleados", "Nomina");
        }

        /// <summary>
        /// Makes the client's channel time out after half a second and the service take longer.
        /// </summary>
        void Slow()
        {
            // Reads the client's private field com by reflection as an IContextChannel; renaming
            // or retyping that field makes this throw. Because the timeout is set on whatever
            // channel the field holds now, the timeout test calls Slow again after its first
            // timed-out call.
            var _channel = typeof(ReportAppServer).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
            ((IContextChannel)_channel).OperationTimeout = TimeSpan.FromMilliseconds(500);
            // 1.5 s against a 500 ms timeout: the service records each call, then the client gives
            // up before the answer.
            ReportService.Delay = TimeSpan.FromSeconds(1.5);
        }

        object GetRecords(string provider)
        {
            // Per the parameter test, DBNull Params is sent as the array {""} and Params comes
            // back as "".
            object _params = DBNull.Value, _ownerData = null;
            return client.AS_GetRecords(provider, 1, out int _, 0, "", ref _params, ref _ownerData);
        }

        static int Count(string operation)
        {
            // Matching on operation + "(" keeps a name from also counting longer operations that
            // start with it.
            lock (ReportService.Received)
                return ReportService.Received.Count(l => l.StartsWith(operation + "("));
        }

        static bool Received(string line)
        {
            // Lines must match Receive's format exactly, with arrays in brackets, e.g.
            // "AsignaEmpresa([E01])".
            lock (ReportService.Received)
                return ReportService.Received.Contains(line);
        }

        [Fact]
        public void ProgramLoginReturnsTheLoginData()
        {
            client.Set_Appserver(server, Service);
            Assert.Equal(0, client.ProgramLogin(new object[] { "admin", "secret" }, out object _dataOut, out string _error));
            Assert.Equal(new object[] { "admin", "secret" }, _dataOut);
        }

        [Fact]
        public void AS_GetRecordsSendsACommandTextAndAParameterArray()
        {
            Login("admin");
            object _params = DBNull.Value, _ownerData = "owner";
            var _result = client.AS_GetRecords("Empleados", 10, out int _recsOut, 1, null, ref _params, ref _ownerData);
            Assert.Equal(new object[] { "Empleados", 10, 1, "", new object[] { "" }, "owner" }, _result);
            Assert.Equal(1, _recsOut);
            Assert.Equal("", _params);
            _params = 7;
            _result = client.AS_GetRecords("Empleados", 10, out _recsOut, 1, "select", ref _params, ref _ownerData);
            // A scalar Params such as 7 is sent wrapped as {7}.
            Assert.Equal(new object[] { 7 }, ((object[])_result)[4]);
            Assert.Equal("", _params);
        }

        [Fact]
        public void AS_ApplyUpdatesReturnsTheResultOrDBNull()
        {
            Login("admin");
            object _ownerData = null;
            Assert.Equal(new object[] { 1, "a" }, client.AS_ApplyUpdates("Nomina", new object[] { 1, "a" }, 0, out int _errorCount, ref _ownerData));
            Assert.Equal(0, _errorCount);
            // A null Delta echoes back null, which the client returns as DBNull.Value itself.
            Assert.Same(DBNull.Value, client.AS_ApplyUpdates("Nomina", null, 0, out _errorCount, ref _ownerData));
        }

        [Fact]
        public void AS_DataRequestSendsAnArray()
        {
            Login("admin");
            Assert.Equal(new object[] { "Nomina", new object[] { 1, 2 } }, client.AS_DataRequest("Nomina", new object[] { 1, 2 }));
            Assert.Equal(new object[] { "Nomina", new object[] { "" } }, client.AS_DataRequest("Nomina", DBNull.Value));
            // A string that is neither an array nor DBNull fails in the client with
            // InvalidCastException, not as a COMException.
            Assert.Throws<InvalidCastException>(() => client.AS_DataRequest("Nomina", "x"));
        }

        [Fact]
        public void AS_GetProviderNamesReturnsTheProviders()
        {
            Login("admin");
            Assert.Equal("Empleados,Nomina", client.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetParamsReturnsTheResult()
        {
            Login("admin");
            object _ownerData = 5;
            Assert.Equal(new object[] { "Empleados", 5 }, client.AS_GetParams("Empleados", ref _ownerData));
        }

        [Fact]
        public void AS_RowRequestReturnsTheResult()
        {
            Login("admin");
            object _ownerData = "o";
            Assert.Equal(new object[] { "Empleados", new object[] { 3 }, 2, "o" }, client.AS_RowRequest("Empleados", new object[] { 3 }, 2, ref _ownerData));
        }

        [Fact]
        public void AS_ExecuteReachesTheService()
        {
            Login("admin");
            object _params = "p", _ownerData = "o";
            client.AS_Execute("Empleados", "delete", ref _params, ref _ownerData);
            Assert.True(Received("AS_Execute(Empleados, delete, p, o)"));
        }

        [Fact]
        public void GenericReturnsTheResultAndData()
        {
            Login("admin");
            Assert.Equal(2, client.Generic(new object[] { "a", 1 }, out object _dataOut));
            Assert.Equal(new object[] { "a", 1 }, _dataOut);
            Assert.Equal(1, client.Generic(DBNull.Value, out _dataOut));
            Assert.Equal(new object[] { "" }, _dataOut);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServerTime()
        {
            Login("admin");
            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasReachesTheService()
        {
            Login("admin");
            client.ActualizarSalidas("P01");
            Assert.True(Received("ActualizarSalidas(P01)"));
        }

        [Fact]
        public void BuscarPathProgramaArregloReturnsTheData()
        {
            Login("admin");
            client.BuscarPathProgramaArreglo(new object[] { "P01" }, "params", "A", "admin", out object _dataOut);
            Assert.Equal(new object[] { "P01", "params", "A", "admin" }, _dataOut);
        }

        [Fact]
        public void GenerarRMTReturnsTheResult()
        {
            Login("admin");
            Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void AsignaEmpresaReachesTheService()
        {
            Login("admin");
            client.AsignaEmpresa(new object[] { "E01" });
            Assert.True(Received("AsignaEmpresa([E01])"));
        }

        [Fact]
        public void EjecutarSQLReturnsTheResultAndData()
        {
            Login("admin");
            Assert.Equal(1, client.EjecutarSQL(new object[] { "select 1" }, out object _dataOut, out string _error));
            Assert.Equal(new object[] { "select 1" }, _dataOut);
            Assert.Equal("", _error);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            Login("admin");
            client.Dispose();
            // Calls after Dispose raise a COMException.
            Assert.Throws<COMException>(() => client.BuscarFechaServidor());
        }

        [Fact]
        public void FaultsRaiseCOMExceptionsWithTheirText()
        {
            client.Set_Appserver(server, Service);
            // The fault text from the service must reach the COMException's Message.
            Assert.Contains("A login is needed", Assert.Throws<COMException>(() => client.AS_GetProviderNames()).Message);
            client.ProgramLogin(new object[] { "admin" }, out object _, out string _);
            Assert.Contains("Unknown provider: Ventas", Assert.Throws<COMException>(() => GetRecords("Ventas")).Message);
        }

        [Fact]
        public void ADroppedConnectionIsReopenedWithTheLoginReplayed()
        {
            Login("admin");
            Drop();
            Assert.Equal("Empleados", ((object[])GetRecords("Empleados"))[0]);
            // One ProgramLogin from Login and one replayed by the client before GetRecords.
            Assert.Equal(2, Count("ProgramLogin"));
        }

        [Fact]
        public void CallsThatTimeOutRaiseAndAreNotSentAgain()
        {
            Login("admin");
            Slow();
            Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "update" }, out object _, out string _));
            Slow();
            object _ownerData = null;
            Assert.Throws<COMException>(() => client.AS_ApplyUpdates("Nomina", new object[] { 1 }, 0, out int _, ref _ownerData));
            ReportService.Delay = TimeSpan.Zero;
            Assert.Equal(1, Count("EjecutarSQL"));
            Assert.Equal(1, Count("AS_ApplyUpdates"));
            // Login sent one ProgramLogin, so the client is expected to log in twice more around
            // the two timeouts, while each timed-out call appears once in the log.
            Assert.Equal(3, Count("ProgramLogin"));
            // Once the delay is back to zero, the same client works again.
            Assert.Equal(1, client.EjecutarSQL(new object[] { "select 1" }, out object _dataOut, out string _));
        }

        [Fact]
        public void CallsWithoutAReconnectRaiseAfterADrop()
        {
            Login("admin");
            Drop();
            object _params = "p", _ownerData = null;
            Assert.Throws<COMException>(() => client.AS_Execute("Empleados", "delete", ref _params, ref _ownerData));
            // Zero means AS_Execute never reached the new host: after a drop it raises without
            // reconnecting.
            Assert.Equal(0, Count("AS_Execute"));
            Login("admin");
            Drop();
            var _message = Assert.Throws<COMException>(() => client.BuscarFechaServidor()).Message;
            Assert.Contains("Exception", _message);
            // The message must hold an exception text and this fixed Spanish phrase.
            Assert.Contains("El tiempo de inactividad ha sido superado", _message);
        }

        [Fact]
        public void AFailedReplayedLoginRaisesItsErrorText()
        {
            Assert.Equal(1, Login(""));
            Drop();
            // The replayed login with an empty user returns 1, and its error text is raised as the
            // COMException.
            Assert.Contains("The user is missing", Assert.Throws<COMException>(() => GetRecords("Empleados")).Message);
        }

        [Fact]
        public void ProgramLoginOnADroppedConnectionReturnsTheTransportError()
        {
            Login("admin");
            Drop();
            Assert.Equal(0, client.ProgramLogin(new object[] { "admin" }, out object _dataOut, out string _error));
            // ProgramLogin on a dropped connection is expected to return 0, give 0 as its data and
            // carry the transport error in the error text.
            Assert.Equal(0, _dataOut);
            Assert.False(string.IsNullOrEmpty(_error));
            // The class's Dispose disposes the client again, so this test also requires a second
            // Dispose not to throw.
            client.Dispose();
        }
    }
}
