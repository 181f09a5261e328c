using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using Xunit;

namespace KNmProvaBD.Tests
{
    /// <summary>
    /// Each test hosts the stand-in server on a free loopback port and calls it through KNmProva,
    /// as a COM client would.
    /// </summary>
    public class KNmProvaTests : IDisposable
    {
        readonly int port = FreePort();
        ServiceHost server;
        readonly KNmProva client = new KNmProva();
        /// <summary>
        /// Shared out and ref targets that the tests reuse from call to call; owner is never
        /// assigned and stays null.
        /// </summary>
        object owner;
        object data;
        string error;

        public KNmProvaTests()
        {
            server = KNmProvaWCF.Program.Host(port);
            client.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            client.Dispose();
            server.Close();
        }

        /// <summary>
        /// Binding to port 0 lets the operating system pick an unused loopback port, which is read
        /// back and then released so the host can bind it.
        /// </summary>
        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        void Login()
        {
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secreto" }, out data, out error));
        }

        [Fact]
        public void ProgramLoginAcceptsUserAndRefusesEmptyPassword()
        {
            Login();
            Assert.Equal(new object[] { "ana" }, data);
            Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "" }, out data, out error));
            Assert.Equal("Falta la contraseña", error);
        }

        [Fact]
        public void GenericEchoesAndSendsDBNullAsEmptyString()
        {
            Login();
            Assert.Equal(2, client.Generic(new object[] { 7, "a" }, out data));
            Assert.Equal(new object[] { 7, "a" }, data);
            Assert.Equal(1, client.Generic(DBNull.Value, out data));
            Assert.Equal(new object[] { "" }, data);
        }

        [Fact]
        public void BuscarFechaServidorReturnsServerDate()
        {
            Login();
            Assert.True(Math.Abs((client.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
        }

        [Fact]
        public void ActualizarSalidasAndAsignaEmpresaNeedLogin()
        {
            Assert.Contains("ProgramLogin", Assert.Throws<COMException>(() => client.ActualizarSalidas("NM001")).Message);
            Assert.Contains("ProgramLogin", Assert.Throws<COMException>(() => client.AsignaEmpresa(new object[] { "01" })).Message);
            Login();
            client.ActualizarSalidas("NM001");
            client.AsignaEmpresa(new object[] { "01" });
        }

        [Fact]
        public void BuscarPathProgramaArregloGivesOnePathPerProgram()
        {
            Login();
            client.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "", "A", "ana", out data);
            Assert.Equal(new object[] { "Programas/NM001.exe", "Programas/NM002.exe" }, data);
        }

        [Fact]
        public void GenerarRMTCountsItems()
        {
            Login();
            Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQLBindsValuesAndReportsErrors()
        {
            Login();
            Assert.Equal(0, client.EjecutarSQL(new object[] { "create table sql_t (id integer, nombre text)" }, out data, out error));
            // A statement that returns no columns gives the number of rows changed, here 2; the
            // null is bound as a database NULL.
            Assert.Equal(0, client.EjecutarSQL(new object[] { "insert into sql_t values (?, ?), (?, ?)", 1, "ana", 2, null }, out data, out error));
            Assert.Equal(new object[] { 2 }, data);
            Assert.Equal(0, client.EjecutarSQL(new object[] { "select id, nombre from sql_t order by id" }, out data, out error));
            Assert.Equal(new object[] { 1L, "ana", 2L, null }, data);
            Assert.Equal(1, client.EjecutarSQL(new object[] { "selec 1" }, out data, out error));
            // The misspelled keyword makes SQLite raise a syntax error, which EjecutarSQL returns
            // with result 1 instead of throwing.
            Assert.Contains("syntax error", error);
        }

        [Fact]
        public void CalcularDiasAndCalcularRango()
        {
            Login();
            DateTime from = new DateTime(2026, 1, 1);
            Assert.Equal(0, client.CalcularDias(new object[] { from, new DateTime(2026, 3, 1) }, out data, out error));
            // From 1 January to 1 March 2026 is 31 + 28 = 59 days, since 2026 is not a leap year.
            Assert.Equal(new object[] { 59 }, data);
            Assert.Equal(0, client.CalcularRango(new object[] { from, 10 }, out data, out error));
            Assert.Equal(new object[] { from, new DateTime(2026, 1, 11) }, data);
        }

        [Fact]
        public void ProviderData()
        {
            Login();
            client.EjecutarSQL(new object[] { "create table prov (id integer, nombre text)" }, out data, out error);
            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("prov", "1\tana\n2\tluis", -1, out int errors, ref owner));
            Assert.Equal(0, errors);
            object parameters = DBNull.Value;
            // An empty CommandText reads the whole table and a Count of -1 sets no row limit, so
            // both rows come back, joined by a newline.
            Assert.Equal("1\tana\n2\tluis", client.AS_GetRecords("prov", -1, out int recsOut, 0, "", ref parameters, ref owner));
            Assert.Equal(2, recsOut);
            Assert.Equal("", parameters);
            // The table list also holds tables made by other tests in the shared database, so only
            // membership is checked.
            Assert.Contains("prov", ((string)client.AS_GetProviderNames()).Split('\n'));
            client.AS_Execute("prov", "update prov set nombre = 'eva' where id = 2", ref parameters, ref owner);
            // AS_Execute stores the number of rows changed in Params: one row has id 2.
            Assert.Equal(1, parameters);
            Assert.Equal("id\tnombre", client.AS_GetParams("prov", ref owner));
            Assert.Equal("a\t1", client.AS_DataRequest("prov", new object[] { "a", 1 }));
            Assert.Equal("fila", client.AS_RowRequest("prov", "fila", 0, ref owner));
        }

        [Fact]
        public void EjecutarSQLAndApplyUpdatesAreNotSentAgainAfterATimeout()
        {
            Login();
            client.EjecutarSQL(new object[] { "create table lenta (id integer)" }, out data, out error);
            // While the test holds the stand-in's database lock, each send waits on the server for
            // longer than its channel's timeout, and runs once the lock is released. Each send has its
            // own KNmProva, left open: under Mono, a session dropped with a reply still unread can stop
            // the stand-in's listener from accepting connections.
            object db = typeof(KNmProvaWCF.KNmProvaWCFService).GetField("Db", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Action<KNmProva>[] sends =
            {
                timedOut => timedOut.EjecutarSQL(new object[] { "insert into lenta values (1)" }, out data, out error),
                timedOut => timedOut.AS_ApplyUpdates("lenta", "2", -1, out int errors, ref owner),
            };
            foreach (Action<KNmProva> send in sends)
            {
                KNmProva timedOut = new KNmProva();
                timedOut.Set_Appserver("localhost", port.ToString());
                Assert.Equal(0, timedOut.ProgramLogin(new object[] { "ana", "secreto" }, out data, out error));
                // The private com field holds the client's channel; casting it to IContextChannel
                // lets the test shorten its OperationTimeout to 250 milliseconds.
                object channel = typeof(KNmProva).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(timedOut);
                ((IContextChannel)channel).OperationTimeout = TimeSpan.FromMilliseconds(250);
                lock (db)
                {
                    Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => send(timedOut)).Message);
                }
            }
            // The server runs the waiting sends once the lock is released, later than the test goes on.
            Assert.True(SpinWait.SpinUntil(() => client.EjecutarSQL(new object[] { "select id from lenta order by id" }, out data, out error) == 0 && ((object[])data).Length == 2, TimeSpan.FromSeconds(10)));
            // Each send is expected to have been inserted once and only once, giving exactly the
            // values 1 and 2.
            Assert.Equal(new object[] { 1L, 2L }, data);
        }

        [Fact]
        public void GetRecordsReconnectsAndLogsInAgainAfterServerRestart()
        {
            Login();
            client.EjecutarSQL(new object[] { "create table reconnect_t (id integer)" }, out data, out error);
            client.EjecutarSQL(new object[] { "insert into reconnect_t values (1), (2)" }, out data, out error);
            // The new host binds the same port; Db is a static field in this process, so the table
            // and its rows are still there.
            server.Close();
            server = KNmProvaWCF.Program.Host(port);
            object parameters = DBNull.Value;
            // The new host's session starts logged out, so this call succeeds only if the client
            // opens a new channel and logs in again.
            Assert.Equal("1\n2", client.AS_GetRecords("reconnect_t", -1, out int recsOut, 0, "", ref parameters, ref owner));
        }

        [Fact]
        public void CallsThatDoNotRetryReportTheLostConnection()
        {
            Login();
            server.Close();
            // With the host closed and no retry, the call is expected to fail with the timeout
            // message.
            Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => client.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            Login();
            client.Dispose();
            // After Dispose, the call is expected to fail with a COMException whose message names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => client.BuscarFechaServidor()).Message);
        }
    }
}
