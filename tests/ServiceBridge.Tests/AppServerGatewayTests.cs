/*
 * xUnit tests that run AppServerGateway against the in-memory AppServerService on localhost, one
 * host per test. Each test logs in through the gateway, calls it, and checks results that the
 * service derives from its static provider store, which outlives host restarts within the process.
 * Restart closes and reopens the host so tests can check what the gateway does once its server
 * session is gone. Server faults are expected to surface as COMException messages.
 */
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
        private const string Name = "KNmRnoccWCF";
        /// <summary>
        /// xUnit builds a new instance for every test and calls Dispose after it, so each test
        /// opens and closes its own host on the fixed port.
        /// </summary>
        private ServiceHost host = AppServerService.Open(Port, Name);
        private AppServerGateway gateway = new AppServerGateway();
        private object ownerData;
        /// <summary>
        /// Passed by ref to AS_GetRecords and AS_Execute; ServesProviderCalls sets it to
        /// DBNull.Value before using it.
        /// </summary>
        private object parameters;

        public void Dispose()
        {
            gateway.Dispose();
            host.Close();
        }

        /// <summary>
        /// Sets the address before each login so tests need not do it; the user is always ana,
        /// which the service echoes back as the only element of dataOut.
        /// </summary>
        private int Login(string password, out object dataOut, out string error)
        {
            gateway.Set_Appserver("localhost:" + Port, Name);
            return gateway.ProgramLogin(new object[] { "ana", password }, out dataOut, out error);
        }

        /// <summary>
        /// Count -1 makes the service take every record (it maps -1 to int.MaxValue), and the
        /// result is the records joined by newlines, so R1 and R2 give R1\nR2.
        /// </summary>
        private object GetRecords(string provider)
        {
            return gateway.AS_GetRecords(provider, -1, out int recsOut, 0, null, ref parameters, ref ownerData);
        }

        private void Restart()
        {
            // Closing drops every session and its logged-in user, while the static provider
            // dictionary keeps its data.
            host.Close();
            host = AppServerService.Open(Port, Name);
        }

        [Fact]
        public void LogsIn()
        {
            Assert.Equal(0, Login("clave", out object dataOut, out string error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
        }

        [Fact]
        public void RefusesLoginWithoutPasswordOrChannel()
        {
            Assert.Equal(1, Login("", out object dataOut, out string error));
            Assert.Equal("Usuario y clave son obligatorios", error);
            Restart();
            // After Restart, and without calling Set_Appserver again, the test expects even valid
            // credentials to give status 1.
            Assert.Equal(1, gateway.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
        }

        [Fact]
        public void GetsServerDate()
        {
            Login("clave", out _, out _);
            // The one-minute window on each side absorbs the time the call takes.
            Assert.InRange(gateway.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void GenericReturnsCompanyFirst()
        {
            Login("clave", out _, out _);
            gateway.AsignaEmpresa(new object[] { "EMP01" });
            Assert.Equal(0, gateway.Generic(new object[] { "a", 2 }, out object dataOut));
            // The service puts the company set by AsignaEmpresa ahead of the inputs.
            Assert.Equal(new object[] { "EMP01", "a", 2 }, (object[])dataOut);
        }

        [Fact]
        public void RecordsProgramExit()
        {
            Login("clave", out _, out _);
            gateway.ActualizarSalidas("NM001");
            // ActualizarSalidas stores the code under provider SALIDAS; exact equality holds only
            // while no other test in the process writes SALIDAS, since the store is static.
            Assert.Equal("NM001", GetRecords("SALIDAS"));
        }

        [Fact]
        public void GeneratesRmt()
        {
            Login("clave", out _, out _);
            Assert.Equal(0, gateway.GenerarRMT(new object[] { "R1", "R2" }));
            Assert.Equal("R1\nR2", GetRecords("RMT"));
        }

        [Fact]
        public void FindsProgramPaths()
        {
            Login("clave", out _, out _);
            gateway.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "/e", "A", "ana", out object dataOut);
            Assert.Equal(new object[] { "NM001.exe /e", "NM002.exe /e" }, (object[])dataOut);
        }

        [Fact]
        public void RunsSelectAndRefusesOtherStatements()
        {
            Login("clave", out _, out _);
            // Seeds EMPLEADOS so the SELECT has a table; the service strips the SELECT * FROM
            // prefix and returns that provider's records.
            gateway.AS_ApplyUpdates("EMPLEADOS", "Eva", 0, out int errorCount, ref ownerData);
            Assert.Equal(0, gateway.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS" }, out object dataOut, out string error));
            Assert.Equal(new object[] { "Eva" }, (object[])dataOut);
            // Only statements starting with SELECT * FROM are accepted; anything else gives 1 and
            // an error naming the statement.
            Assert.Equal(1, gateway.EjecutarSQL(new object[] { "DROP TABLE EMPLEADOS" }, out dataOut, out error));
            Assert.Equal("Sentencia no soportada: DROP TABLE EMPLEADOS", error);
        }

        [Fact]
        public void ServesProviderCalls()
        {
            Login("clave", out _, out _);
            parameters = DBNull.Value;
            // The service returns null from AS_ApplyUpdates, so this expects the gateway to hand
            // back DBNull.Value; the delta is split on line breaks into two records.
            Assert.Equal(DBNull.Value, gateway.AS_ApplyUpdates("CLIENTES", "Ana Pérez\nLuis Gómez", 0, out int errorCount, ref ownerData));
            Assert.Equal("Ana Pérez\nLuis Gómez", GetRecords("CLIENTES"));
            Assert.Contains("CLIENTES", ((string)gateway.AS_GetProviderNames()).Split('\n'));
            // In this service AS_GetParams returns the record count: 2 here, 0 after DELETE clears
            // the list.
            Assert.Equal(2, gateway.AS_GetParams("CLIENTES", ref ownerData));
            Assert.Equal("Luis Gómez", gateway.AS_RowRequest("CLIENTES", "Luis Gómez", 0, ref ownerData));
            // Keeps records containing Data[0]; only Ana Pérez contains Pérez.
            Assert.Equal("Ana Pérez", gateway.AS_DataRequest("CLIENTES", new object[] { "Pérez" }));
            gateway.AS_Execute("CLIENTES", "DELETE", ref parameters, ref ownerData);
            Assert.Equal(0, gateway.AS_GetParams("CLIENTES", ref ownerData));
        }

        [Fact]
        public void ServerFaultsBecomeComExceptions()
        {
            gateway.Set_Appserver("localhost:" + Port, Name);
            // The address is set but no login is made, so the service's session check faults, and
            // the fault text is expected as the COMException message.
            Assert.Equal("No hay una sesión abierta", Assert.Throws<COMException>(() => gateway.BuscarFechaServidor()).Message);
            Login("clave", out _, out _);
            // Logged in, the fault now comes from the lookup of a provider that no test creates.
            Assert.Equal("Proveedor desconocido: NINGUNO", Assert.Throws<COMException>(() => GetRecords("NINGUNO")).Message);
        }

        [Fact]
        public void ReconnectsAndLogsInAgainAfterRestart()
        {
            Login("clave", out _, out _);
            gateway.AS_ApplyUpdates("ARTICULOS", "Mesa", 0, out int errorCount, ref ownerData);
            Restart();
            // After Restart the new session has no user, so this read succeeds only if the gateway
            // opens a new session and logs in again; the data is still there because the store is
            // static.
            Assert.Equal("Mesa", GetRecords("ARTICULOS"));
        }

        [Fact]
        public void GenericAfterRestartReportsInactivity()
        {
            Login("clave", out _, out _);
            Restart();
            // Unlike the read in ReconnectsAndLogsInAgainAfterRestart, Generic after a restart is
            // expected to fail with an inactivity message.
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => gateway.Generic(new object[] { "a" }, out object dataOut)).Message);
            gateway.Dispose();
        }
    }
}
