/*
 * Runs xUnit tests of KCoConen against the KCoConenWCF test server, which answers each call by
 * echoing what it receives, so each test checks what was sent by reading the echo. xUnit builds a
 * fresh instance per test, so each test gets its own port, server, object and login as "ana".
 * Server faults and transport failures are expected to reach the caller as COMException.
 * RestartServer drops every server session, which lets the last tests check which calls reconnect
 * and log in again and which ones fail.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using Xunit;

namespace KCoConenBD.Tests
{
    /// <summary>
    /// Each test opens the stand-in server on a free loopback port and joins a KCoConen to it with
    /// Set_Appserver and ProgramLogin, as the COM client does.
    /// </summary>
    public class KCoConenTests : IDisposable
    {
        /// <summary>
        /// Chosen once per test instance, so RestartServer can reopen the server on the same
        /// address that Set_Appserver was given.
        /// </summary>
        readonly int port = FreePort();
        /// <summary>
        /// Not readonly because RestartServer replaces it.
        /// </summary>
        ServiceHost host;
        readonly KCoConen kco = new KCoConen();

        /// <summary>
        /// The host must be open before Set_Appserver and ProgramLogin. The login gives the session
        /// the user "ana", which EjecutarSQL later echoes back.
        /// </summary>
        public KCoConenTests()
        {
            host = KCoConenWCF.Program.Open(port);
            kco.Set_Appserver("127.0.0.1", port.ToString());
            object dataOut;
            string error;
            kco.ProgramLogin(new object[] { "ana" }, out dataOut, out error);
        }

        public void Dispose()
        {
            kco.Dispose();
            // Abort drops any open session at once instead of closing it gracefully. Dispose also
            // runs after Dispose_ClosesTheChannel has already disposed kco, so a second Dispose is
            // expected to pass.
            host.Abort();
        }

        /// <summary>
        /// Binding to port 0 makes the system pick an unused port. The listener is stopped so that
        /// the server can bind that same port.
        /// </summary>
        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        /// <summary>Drops every session, as a lost connection does, and serves the port again.</summary>
        void RestartServer()
        {
            host.Abort();
            // Reopening on the same port keeps the address held by kco valid, while its old
            // session is gone.
            host = KCoConenWCF.Program.Open(port);
        }

        /// <summary>
        /// Returns the same object viewed through IAppServer, as the COM client does.
        /// </summary>
        IAppServer AppServer { get { return kco; } }

        /// <summary>
        /// Expects three outcomes: 0 with the user echoed, 1 with the server's text for an empty
        /// user, and 1 with some text once the host is aborted. A transport failure in ProgramLogin
        /// is therefore expected through error, not as an exception.
        /// </summary>
        [Fact]
        public void ProgramLogin_ReturnsUser_OrErrorTextForEmptyUser()
        {
            object dataOut;
            string error;
            Assert.Equal(0, kco.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            Assert.Equal(1, kco.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("El usuario es obligatorio", error);
            host.Abort();
            Assert.Equal(1, kco.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.NotEmpty(error);
        }

        /// <summary>
        /// Only client-side sockets have the server port as their remote port. A count of exactly
        /// one means the old connection was closed when the second one was made.
        /// </summary>
        [Fact]
        public void Set_Appserver_Again_ReleasesThePreviousChannel()
        {
            kco.Set_Appserver("127.0.0.1", port.ToString());
            Assert.Equal(1, IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections().Count(
                c => c.RemoteEndPoint.Port == port && c.State == TcpState.Established));
        }

        /// <summary>
        /// EjecutarSQL echoes the session's user, then its company, then the SQL: "ana" from the
        /// login, and "EMP01" from AsignaEmpresa.
        /// </summary>
        [Fact]
        public void AsignaEmpresa_ThenEjecutarSQL_AnswersWithSessionUserAndCompany()
        {
            kco.AsignaEmpresa(new object[] { "EMP01" });
            object dataOut;
            string error;
            Assert.Equal(0, kco.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana", "EMP01", "SELECT 1" }, (object[])dataOut);
        }

        [Fact]
        public void Generic_ReturnsDataAndCount()
        {
            object dataOut;
            Assert.Equal(2, kco.Generic(new object[] { "a", 5 }, out dataOut));
            Assert.Equal(new object[] { "a", 5 }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMT_ReturnsCountOfData()
        {
            Assert.Equal(3, kco.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        /// <summary>
        /// The server appends the three strings after the program array, so { "NM001" } plus "p",
        /// "A", "ana" gives four entries.
        /// </summary>
        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsProgramsThenParams()
        {
            object dataOut;
            kco.BuscarPathProgramaArreglo(new object[] { "NM001" }, "p", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "NM001", "p", "A", "ana" }, (object[])dataOut);
        }

        /// <summary>
        /// The server runs on this machine, so its clock is expected within a minute of the local
        /// one.
        /// </summary>
        [Fact]
        public void BuscarFechaServidor_ReturnsServerClock()
        {
            Assert.InRange(kco.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        /// <summary>
        /// The server raises a FaultException for an empty program. It is expected to reach the
        /// caller as a COMException with the same text.
        /// </summary>
        [Fact]
        public void ActualizarSalidas_PassesProgram_AndServerFaultBecomesCOMException()
        {
            kco.ActualizarSalidas("NM001");
            COMException e = Assert.Throws<COMException>(() => kco.ActualizarSalidas(""));
            Assert.Equal("ActualizarSalidas: programa vacio", e.Message);
        }

        [Fact]
        public void AS_Execute_PassesCommand_AndServerFaultBecomesCOMException()
        {
            object parameters = "x", ownerData = null;
            AppServer.AS_Execute("dspEmp", "DELETE FROM T", ref parameters, ref ownerData);
            COMException e = Assert.Throws<COMException>(() => AppServer.AS_Execute("dspEmp", "", ref parameters, ref ownerData));
            Assert.Equal("AS_Execute: CommandText vacio", e.Message);
        }

        /// <summary>
        /// Two parameters echo as "[EMP01][2026]" and RecsOut is 2, the array's length. The by-ref
        /// parameters are expected to come back as "".
        /// </summary>
        [Fact]
        public void AS_GetRecords_SendsParams_AndLeavesThemEmpty()
        {
            object parameters = new object[] { "EMP01", "2026" }, ownerData = null;
            int recsOut;
            Assert.Equal("dspEmp SELECT * [EMP01][2026]", AppServer.AS_GetRecords("dspEmp", -1, out recsOut, 0, "SELECT *", ref parameters, ref ownerData));
            Assert.Equal(2, recsOut);
            Assert.Equal("", parameters);
        }

        /// <summary>
        /// A null command is expected to arrive as "", giving two spaces in "dspEmp  []". DBNull
        /// and a scalar each become a one-element array, so RecsOut is 1 both times.
        /// </summary>
        [Fact]
        public void AS_GetRecords_SendsNullCommandAsEmpty_AndDBNullOrScalarParamsAsOneElement()
        {
            object parameters = DBNull.Value, ownerData = null;
            int recsOut;
            Assert.Equal("dspEmp  []", AppServer.AS_GetRecords("dspEmp", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(1, recsOut);
            parameters = "EMP01";
            Assert.Equal("dspEmp  [EMP01]", AppServer.AS_GetRecords("dspEmp", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            Assert.Equal(1, recsOut);
        }

        /// <summary>
        /// The server returns null, which the caller is expected to receive as DBNull.Value.
        /// </summary>
        [Fact]
        public void AS_ApplyUpdates_GivesNullResultAsDBNull()
        {
            object ownerData = null;
            int errorCount;
            Assert.Equal(DBNull.Value, AppServer.AS_ApplyUpdates("dspEmp", "delta", 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
        }

        [Fact]
        public void AS_DataRequest_ReturnsData()
        {
            Assert.Equal("[a][b]", AppServer.AS_DataRequest("dspEmp", new object[] { "a", "b" }));
        }

        /// <summary>
        /// DBNull is expected to travel as one entry, an empty string, so it echoes as "[]" and
        /// Generic counts 1.
        /// </summary>
        [Fact]
        public void AS_DataRequest_And_Generic_SendDBNullAsOneEmptyEntry()
        {
            Assert.Equal("[]", AppServer.AS_DataRequest("dspEmp", DBNull.Value));
            object dataOut;
            Assert.Equal(1, kco.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
        }

        /// <summary>
        /// The session records each provider once, in the order of first use. No provider was used
        /// before this test, so only dspA and dspB are listed.
        /// </summary>
        [Fact]
        public void AS_GetProviderNames_ListsProvidersOfTheSession()
        {
            AppServer.AS_DataRequest("dspA", new object[] { "a" });
            AppServer.AS_DataRequest("dspB", new object[] { "b" });
            Assert.Equal("dspA,dspB", AppServer.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetParams_And_AS_RowRequest_ReturnWhatWasSent()
        {
            object ownerData = null;
            Assert.Equal("dspEmp", AppServer.AS_GetParams("dspEmp", ref ownerData));
            Assert.Equal("row1", AppServer.AS_RowRequest("dspEmp", "row1", 0, ref ownerData));
        }

        /// <summary>
        /// A string where an object array belongs is expected to fail as a COMException.
        /// </summary>
        [Fact]
        public void ArgumentThatIsNotAnArray_BecomesCOMException()
        {
            object dataOut;
            string error;
            Assert.Throws<COMException>(() => kco.ProgramLogin("ana", out dataOut, out error));
            Assert.Throws<COMException>(() => kco.EjecutarSQL("SELECT 1", out dataOut, out error));
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            kco.Dispose();
            Assert.Throws<COMException>(() => kco.BuscarFechaServidor());
        }

        /// <summary>
        /// After each restart the call is expected to succeed on a new session. The user is "ana"
        /// only because the login is repeated there, and company is null because AsignaEmpresa was
        /// never called.
        /// </summary>
        [Fact]
        public void LostConnection_AS_GetRecords_And_EjecutarSQL_ReconnectAndLogInAgain()
        {
            RestartServer();
            object parameters = new object[] { "EMP01" }, ownerData = null;
            int recsOut;
            Assert.Equal("dspEmp SELECT * [EMP01]", AppServer.AS_GetRecords("dspEmp", -1, out recsOut, 0, "SELECT *", ref parameters, ref ownerData));
            RestartServer();
            object dataOut;
            string error;
            Assert.Equal(0, kco.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana", null, "SELECT 1" }, (object[])dataOut);
        }

        /// <summary>
        /// Unlike AS_GetRecords and EjecutarSQL, these two calls are expected not to reconnect
        /// after a lost session.
        /// </summary>
        [Fact]
        public void LostConnection_Generic_And_AS_Execute_RaiseCOMException()
        {
            RestartServer();
            object parameters = "x", ownerData = null, dataOut;
            Assert.Throws<COMException>(() => kco.Generic(new object[] { "a" }, out dataOut));
            Assert.Throws<COMException>(() => AppServer.AS_Execute("dspEmp", "DELETE FROM T", ref parameters, ref ownerData));
        }

        /// <summary>
        /// The last login sent was the empty user, so the login repeated on reconnect is expected
        /// to fail. Its server text is expected to become the exception message.
        /// </summary>
        [Fact]
        public void LostConnection_FailedRepeatedLogin_RaisesServerErrorText()
        {
            object dataOut;
            string error;
            kco.ProgramLogin(new object[] { "" }, out dataOut, out error);
            RestartServer();
            COMException e = Assert.Throws<COMException>(() => kco.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal("El usuario es obligatorio", e.Message);
        }
    }
}
