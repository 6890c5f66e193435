using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;

using AppServer;
using Xunit;

namespace AppServerClient.Tests
{
    /// <summary>
    /// Calls the adapter as a COM program would, against the stand-in server opened in-process.
    /// </summary>
    public class AppServerComAdapterTests : IDisposable
    {
        readonly int port;
        ServiceHost host;
        readonly AppServerComAdapter adapter = new AppServerComAdapter();

        public AppServerComAdapterTests()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // These names are what AS_GetProviderNames later joins with ";", giving the
            // "Clientes;Pedidos" that ProviderReads expects.
            host = AppServerService.Open(port, "Clientes", "Pedidos");
            adapter.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            host.Close();
        }

        int Login(string user, out object dataOut, out string error)
        {
            return adapter.ProgramLogin(new object[] { user }, out dataOut, out error);
        }

        /// <summary>
        /// Close, not Abort: under Mono an aborted host's listener can throw on a pool thread,
        /// which ends the test process.
        /// </summary>
        void RestartServer()
        {
            host.Close();
            host = AppServerService.Open(port, "Clientes", "Pedidos");
        }

        [Fact]
        public void ProgramLoginAnswersWithTheServersCode()
        {
            object dataOut;
            string error;
            Assert.Equal(1, Login("", out dataOut, out error));
            Assert.Equal("The user is missing", error);
            Assert.Equal(0, Login("ana", out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void CallBeforeLoginRaisesTheFaultText()
        {
            COMException ex = Assert.Throws<COMException>(() => adapter.AS_GetProviderNames());
            Assert.Contains("Login required", ex.Message);
        }

        [Fact]
        public void ProviderReads()
        {
            object dataOut;
            string error;
            Login("ana", out dataOut, out error);
            int recsOut;
            object parameters = DBNull.Value, ownerData = null;
            Assert.Equal(new byte[0], adapter.AS_GetRecords("Clientes", 5, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(5, recsOut);
            Assert.Equal("", parameters);
            Assert.Equal("Clientes;Pedidos", adapter.AS_GetProviderNames());
            Assert.Equal("Pedidos", adapter.AS_GetParams("Pedidos", ref ownerData));
            Assert.Equal(1, adapter.AS_DataRequest("Clientes", DBNull.Value));
            Assert.Equal("fila", adapter.AS_RowRequest("Clientes", "fila", 0, ref ownerData));
        }

        [Fact]
        public void ProviderWrites()
        {
            object dataOut;
            string error;
            Login("ana", out dataOut, out error);
            int errorCount = -1;
            object parameters = "", ownerData = null;
            Assert.Equal(DBNull.Value, adapter.AS_ApplyUpdates("Clientes", new byte[] { 1, 2 }, -1, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            adapter.AS_Execute("Clientes", "DELETE FROM clientes", ref parameters, ref ownerData);
            Assert.Equal("DELETE FROM clientes", ownerData);
        }

        [Fact]
        public void OtherCalls()
        {
            object dataOut;
            string error;
            Login("ana", out dataOut, out error);
            Assert.Equal(1, adapter.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            Assert.Equal(2, adapter.EjecutarSQL(new object[] { "SELECT 1", 7 }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1", 7 }, dataOut);
            Assert.Equal("", error);
            Assert.Equal(3, adapter.GenerarRMT(new object[] { "a", "b", "c" }));
            adapter.BuscarPathProgramaArreglo(new object[] { "NOM001" }, "", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "NOM001" }, dataOut);
            Assert.InRange(adapter.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            adapter.ActualizarSalidas("NOM001");
            // These return nothing, so the test only checks that they do not throw.
            adapter.AsignaEmpresa(new object[] { "01" });
        }

        [Fact]
        public void ReconnectReplaysTheLogin()
        {
            object dataOut;
            string error;
            Login("ana", out dataOut, out error);
            RestartServer();
            int recsOut;
            object parameters = DBNull.Value, ownerData = null;
            // This call succeeds after the restart only if the adapter logged in again as "ana".
            // "A" comes back as its single UTF-8 byte, 65.
            Assert.Equal(new byte[] { 65 }, adapter.AS_GetRecords("Clientes", 5, out recsOut, 0, "A", ref parameters, ref ownerData));
            // Under Mono a call on a dropped session ends in a TimeoutException, after which the
            // server may have run a write: it reconnects and logs in again, but is not sent again.
            RestartServer();
            Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => adapter.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error)).Message);
            Assert.Equal(1, adapter.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            RestartServer();
            int errorCount;
            Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => adapter.AS_ApplyUpdates("Clientes", new byte[] { 1 }, -1, out errorCount, ref ownerData)).Message);
            Assert.Equal(DBNull.Value, adapter.AS_ApplyUpdates("Clientes", new byte[] { 1 }, -1, out errorCount, ref ownerData));
            RestartServer();
            // This is the fourth restart. Here Generic is expected to fail with this fixed message
            // instead of reconnecting.
            COMException ex = Assert.Throws<COMException>(() => adapter.Generic(new object[] { "x" }, out dataOut));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
        }

        [Fact]
        public void ReconnectRaisesAFailedReplayedLogin()
        {
            object dataOut;
            string error;
            // The login fails with code 1 but is still expected to be replayed after the restart.
            Login("", out dataOut, out error);
            RestartServer();
            COMException ex = Assert.Throws<COMException>(() => adapter.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            // The replayed login fails the same way, and its error text is expected as the whole
            // exception message.
            Assert.Equal("The user is missing", ex.Message);
        }

        [Fact]
        public void FailuresOutsideASession()
        {
            object dataOut;
            string error;
            // A new adapter has had no Set_Appserver call, so the call is expected to fail inside
            // the adapter.
            COMException ex = Assert.Throws<COMException>(() => new AppServerComAdapter().Generic(new object[0], out dataOut));
            Assert.Contains("NullReferenceException", ex.Message);
            Login("ana", out dataOut, out error);
            RestartServer();
            Assert.Equal(1, Login("ana", out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            object dataOut;
            string error;
            Login("ana", out dataOut, out error);
            adapter.Dispose();
            // After Dispose, any call is expected to fail as a COMException.
            Assert.Throws<COMException>(() => adapter.Generic(new object[] { "x" }, out dataOut));
        }
    }
}
