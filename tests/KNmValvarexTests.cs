/*
 * Tests KNmValvarex end to end against a KNmValvarexService hosted in the same process on a free
 * loopback port. xUnit builds a new instance for each test, so each test gets its own host, client
 * and GUID-based name for tables and companies. That name keeps tests apart although the server's
 * database and counters are static and shared. Most tests call Login first, since the server
 * faults calls made before a login.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmValvarexBD;
using KNmValvarexWCF;
using Xunit;

public class KNmValvarexTests : IDisposable
{
    readonly int port = FreePort();
    ServiceHost host;
    readonly KNmValvarex valvarex = new KNmValvarex();
    /// <summary>
    /// The N format gives 32 hex digits without hyphens, and the T prefix makes the name start with
    /// a letter, so it works as an unquoted SQLite table name.
    /// </summary>
    readonly string name = "T" + Guid.NewGuid().ToString("N");
    object data;
    string error;
    object owner;

    public KNmValvarexTests()
    {
        host = KNmValvarexService.Host(port);
        valvarex.Set_Appserver("localhost:" + port, "KNmValvarexWCF");
    }

    public void Dispose()
    {
        valvarex.Dispose();
        host.Close();
    }

    /// <summary>
    /// Port 0 makes the system choose an unused port, which is read back and released so the
    /// service host can bind it.
    /// </summary>
    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    void Login()
    {
        Assert.Equal(0, valvarex.ProgramLogin(new object[] { "ANA" }, out data, out error));
    }

    void Sql(string sql)
    {
        Assert.Equal(0, valvarex.EjecutarSQL(new object[] { sql }, out data, out error));
    }

    /// <summary>
    /// The new host has none of the old sessions, so per-session login state is lost, while the
    /// static database and counters stay.
    /// </summary>
    void RestartServer()
    {
        host.Close();
        host = KNmValvarexService.Host(port);
    }

    [Fact]
    public void ProgramLoginAnswersTheUserAndRefusesAnEmptyOne()
    {
        Login();
        Assert.Equal(new object[] { "ANA" }, data);
        Assert.Equal(1, valvarex.ProgramLogin(new object[] { "" }, out data, out error));
        Assert.Equal("Debe indicar el usuario", error);
    }

    [Fact]
    public void ServerFaultReachesTheCallerAsComException()
    {
        // No Login has been made, so the server's fault arrives through the client as a
        // COMException carrying the fault message.
        var e = Assert.Throws<COMException>(() => valvarex.GenerarRMT(new object[0]));
        Assert.Equal("La sesion no ha iniciado login", e.Message);
    }

    [Fact]
    public void GenerarRMTCountsApartForEachCompany()
    {
        Login();
        // Unique company names keep other tests' counts out; each company starts at 1 and counts
        // on its own.
        valvarex.AsignaEmpresa(new object[] { name + "A" });
        Assert.Equal(1, valvarex.GenerarRMT(new object[0]));
        Assert.Equal(2, valvarex.GenerarRMT(new object[0]));
        valvarex.AsignaEmpresa(new object[] { name + "B" });
        Assert.Equal(1, valvarex.GenerarRMT(new object[0]));
    }

    [Fact]
    public void GenericReturnsTheRows()
    {
        Login();
        Assert.Equal(2, valvarex.Generic(new object[] { "SELECT 1, 'a' UNION ALL SELECT 2, NULL" }, out data));
        // SQLite integers arrive as Int64, hence 1L, and the server turns the NULL into null.
        Assert.Equal(new object[] { new object[] { 1L, "a" }, new object[] { 2L, null } }, data);
    }

    [Fact]
    public void EjecutarSQLAnswersRowsAffectedOrTheSqlError()
    {
        Login();
        Sql("CREATE TABLE " + name + " (CODIGO INTEGER)");
        Sql("INSERT INTO " + name + " VALUES (1), (2)");
        // One statement inserting two rows gives a single-item count of 2.
        Assert.Equal(new object[] { 2 }, data);
        Assert.Equal(1, valvarex.EjecutarSQL(new object[] { "INSERT INTO NOEXISTE VALUES (1)" }, out data, out error));
        Assert.Contains("no such table: NOEXISTE", error);
    }

    [Fact]
    public void BuscarFechaServidorIsNow()
    {
        Login();
        Assert.InRange(valvarex.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidasAddsARowOfTheCompany()
    {
        Login();
        valvarex.AsignaEmpresa(new object[] { name });
        valvarex.ActualizarSalidas("KNM01");
        Assert.Equal(1, valvarex.Generic(new object[] { "SELECT PROGRAMA FROM SALIDAS WHERE EMPRESA = '" + name + "'" }, out data));
        Assert.Equal(new object[] { new object[] { "KNM01" } }, data);
    }

    [Fact]
    public void BuscarPathProgramaArregloAnswersEachProgramsPath()
    {
        Login();
        valvarex.BuscarPathProgramaArreglo(new object[] { "KNM01", "KNM02" }, "", "U", "ANA", out data);
        var folder = Path.GetDirectoryName(typeof(KNmValvarexService).Assembly.Location);
        Assert.Equal(new object[] { Path.Combine(folder, "KNM01.exe"), Path.Combine(folder, "KNM02.exe") }, data);
    }

    [Fact]
    public void MidasReadsAnswerTheProviderTable()
    {
        Login();
        Sql("CREATE TABLE " + name + " (CODIGO INTEGER, NOMBRE TEXT)");
        Sql("INSERT INTO " + name + " VALUES (1, 'a'), (2, 'b'), (3, 'c')");
        Assert.Contains(name, ((string)valvarex.AS_GetProviderNames()).Split(','));
        Assert.Equal("CODIGO,NOMBRE", valvarex.AS_GetParams(name, ref owner));

        int recsOut;
        object parameters = DBNull.Value;
        // Count 2 stops the read after two of the three rows; the asserts expect a null command
        // text to read the whole table and Params to come back as an empty string.
        var records = valvarex.AS_GetRecords(name, 2, out recsOut, 0, null, ref parameters, ref owner);
        Assert.Equal(2, recsOut);
        Assert.Equal(new object[] { new object[] { 1L, "a" }, new object[] { 2L, "b" } }, records);
        Assert.Equal("", parameters);

        Assert.Equal(new object[] { "paquete" }, valvarex.AS_DataRequest(name, new object[] { "paquete" }));
        Assert.Equal(new byte[] { 1, 2 }, valvarex.AS_RowRequest(name, new byte[] { 1, 2 }, 0, ref owner));
    }

    [Fact]
    public void MidasWritesRunOnTheServer()
    {
        Login();
        Sql("CREATE TABLE " + name + " (CODIGO INTEGER)");
        object parameters = new byte[0];
        valvarex.AS_Execute(name, "INSERT INTO " + name + " VALUES (7)", ref parameters, ref owner);
        Assert.Equal(1, valvarex.Generic(new object[] { "SELECT CODIGO FROM " + name }, out data));

        int errorCount;
        // The server returns null here; the test expects the client to hand that back as
        // DBNull.Value.
        Assert.Equal(DBNull.Value, valvarex.AS_ApplyUpdates(name, new byte[] { 1 }, -1, out errorCount, ref owner));
        Assert.Equal(0, errorCount);
    }

    [Fact]
    public void AfterTheServerRestartsCallsLogInAgainOrAskForIt()
    {
        Login();
        RestartServer();
        // The server restarted after Login, so this succeeds only if the client logs in again by
        // itself.
        Sql("CREATE TABLE " + name + " (CODIGO INTEGER)");

        RestartServer();
        int recsOut;
        object parameters = DBNull.Value;
        valvarex.AS_GetRecords(name, -1, out recsOut, 0, "", ref parameters, ref owner);
        // The table made before this restart survives in the static database and is empty, so 0
        // rows.
        Assert.Equal(0, recsOut);

        RestartServer();
        // After a third restart the test expects the inactivity message rather than another
        // automatic login.
        var e = Assert.Throws<COMException>(() => valvarex.Generic(new object[] { "SELECT 1" }, out data));
        Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
    }
}
