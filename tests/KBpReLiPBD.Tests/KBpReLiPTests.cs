using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using AppServer;
using KBpReLiPBD;
using Xunit;

/// <summary>
/// Each test starts its own stand-in application server process on a free loopback port and
/// kills it after the test. A separate process is used because aborting a host inside this
/// process sometimes crashes it under Mono.
/// </summary>
public class KBpReLiPTests : IDisposable
{
    private readonly int port;
    private Process server;

    public KBpReLiPTests()
    {
        // Binding to port 0 lets the OS choose a free port. The listener is stopped at once so
        // that the server process can bind the same number.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        StartServer();
    }

    // Returns once the server has printed that it listens.
    private void StartServer()
    {
        // The server is the AppServerService assembly itself, run by mono with its local path
        // quoted and the port as its only argument. Standard output is redirected so that the next
        // line can wait on it.
        server = Process.Start(new ProcessStartInfo("mono", "\"" + new Uri(typeof(AppServerService).Assembly.CodeBase).LocalPath + "\" " + port)
            { UseShellExecute = false, RedirectStandardOutput = true });
        // The server prints its first line only after host.Open returns. Reading that line
        // therefore guarantees the endpoint exists before any test calls it.
        server.StandardOutput.ReadLine();
    }

    public void Dispose()
    {
        // Waiting for exit lets DropLink start the next server on the same port only after the old
        // process is gone.
        server.Kill();
        server.WaitForExit();
    }

    private KBpReLiP Connect()
    {
        var bridge = new KBpReLiP();
        bridge.Set_Appserver("localhost", port.ToString());
        return bridge;
    }

    private KBpReLiP Login(string user = "ana")
    {
        var bridge = Connect();
        object dataOut;
        string text;
        // The login result is ignored. With an empty user the server refuses the login and the
        // session stays logged out, which the refused bridge in DroppedLinkIsRetriedOrReported
        // needs.
        bridge.ProgramLogin(new object[] { user, "secret" }, out dataOut, out text);
        return bridge;
    }

    // Drops every open link: the server is killed and a new one started on the same port.
    private void DropLink()
    {
        Dispose();
        StartServer();
    }

    [Fact]
    public void CallBeforeSetAppserverIsComException()
    {
        var bridge = new KBpReLiP();
        object dataOut;
        // Without Set_Appserver the bridge has no server to call, and it reports this as a
        // COMException.
        Assert.Throws<COMException>(() => bridge.Generic(new object[] { "a" }, out dataOut));
    }

    [Fact]
    public void SetAppserverReachesTheServerWhoseFaultComesBackWithItsText()
    {
        var bridge = Connect();
        var e = Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
        Assert.Equal("The session has not logged in", e.Message);
    }

    [Fact]
    public void ProgramLoginReturnsCodeDataAndTextAndRejectsNonArrayInput()
    {
        var bridge = Connect();
        object dataOut;
        string text;
        Assert.Equal(1, bridge.ProgramLogin(new object[] { "", "secret" }, out dataOut, out text));
        Assert.Equal("Login refused: the user is empty", text);
        Assert.Equal(0, bridge.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out text));
        Assert.Equal(new object[] { "ana", "secret" }, (object[])dataOut);
        // A plain string instead of an object array is refused with a COMException.
        Assert.Throws<COMException>(() => bridge.ProgramLogin("ana", out dataOut, out text));
    }

    [Fact]
    public void ProviderWritesAreStoredAndReadBack()
    {
        var bridge = Login();
        object ownerData = "", parameters = DBNull.Value;
        int errors, recs;
        Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates("written", new byte[] { 1, 2 }, 0, out errors, ref ownerData));
        Assert.Equal(0, errors);
        Assert.Equal(new byte[] { 1, 2 }, bridge.AS_GetRecords("written", -1, out recs, 0, null, ref parameters, ref ownerData));
        Assert.Equal(1, recs);
        Assert.Equal("", parameters);
        bridge.AS_Execute("written", "delete", ref parameters, ref ownerData);
        Assert.Equal("delete", parameters);
    }

    [Fact]
    public void ProviderReadsReachTheServer()
    {
        var bridge = Login();
        object ownerData = "", parameters = 7;
        int errors, recs;
        bridge.AS_ApplyUpdates("named", new byte[] { 1 }, 0, out errors, ref ownerData);
        Assert.Contains("named", ((string)bridge.AS_GetProviderNames()).Split(','));
        Assert.Equal("named", bridge.AS_GetParams("named", ref ownerData));
        Assert.Equal(5, bridge.AS_RowRequest("named", 5, 0, ref ownerData));
        // An unknown provider has no packet, so RecsOut is 0. This null, unlike the one from
        // AS_ApplyUpdates, stays null.
        Assert.Null(bridge.AS_GetRecords("none", -1, out recs, 0, "select", ref parameters, ref ownerData));
        Assert.Equal(0, recs);
        Assert.Equal("", parameters);
    }

    [Fact]
    public void DataRequestAndGenericSendDBNullAsOneEmptyItem()
    {
        var bridge = Login();
        object dataOut;
        Assert.Equal(1, bridge.AS_DataRequest("p", DBNull.Value));
        Assert.Equal(3, bridge.AS_DataRequest("p", new object[] { 1, 2, 3 }));
        Assert.Equal(1, bridge.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "" }, (object[])dataOut);
    }

    [Fact]
    public void BuscarFechaServidorReturnsTheServerClock()
    {
        var bridge = Login();
        // Server and test read the same machine clock, so a window of one minute either side is
        // enough.
        Assert.InRange(bridge.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ProgramAndCompanyCallsPassArraysOn()
    {
        var bridge = Login();
        object dataOut;
        bridge.ActualizarSalidas("P01");
        bridge.AsignaEmpresa(new object[] { "E1" });
        bridge.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "", "A", "ana", out dataOut);
        Assert.Equal(new object[] { "P01", "P02" }, (object[])dataOut);
        Assert.Equal(2, bridge.GenerarRMT(new object[] { "a", "b" }));
    }

    [Fact]
    public void EjecutarSQLReturnsResultDataAndText()
    {
        var bridge = Login();
        object dataOut;
        string text;
        Assert.Equal(1, bridge.EjecutarSQL(new object[] { "select 1" }, out dataOut, out text));
        Assert.Equal(new object[] { "select 1" }, (object[])dataOut);
        Assert.Equal("", text);
    }

    [Fact]
    public void ProcesarAndProgresoReturnResultDataAndText()
    {
        var bridge = Login();
        object dataOut;
        string text;
        Assert.Equal(2, bridge.Procesar(new object[] { "job", 1 }, out dataOut, out text));
        Assert.Equal(new object[] { "job", 1 }, (object[])dataOut);
        Assert.Equal(1, bridge.Progreso(new object[] { "job" }, out dataOut, out text));
        Assert.Equal(new object[] { "job" }, (object[])dataOut);
    }

    [Fact]
    public void DroppedLinkIsRetriedOrReported()
    {
        // All five bridges log in before the drop. refused has an empty user, so its login fails.
        KBpReLiP retrying = Login(), plain = Login(), login = Login(), procesar = Login(), refused = Login("");
        DropLink();
        object dataOut;
        string text;

        // The new server starts with no logged-in sessions, and Generic checks the login. Success
        // here therefore shows the bridge reconnected and logged in again before retrying.
        Assert.Equal(1, retrying.EjecutarSQL(new object[] { "select 1" }, out dataOut, out text));
        Assert.Equal(new object[] { "select 1" }, (object[])dataOut);

        // Generic is not retried. The lost link is reported as a COMException whose message is the
        // exception type name followed by a fixed text.
        var e = Assert.Throws<COMException>(() => plain.Generic(new object[] { "a" }, out dataOut));
        Assert.Equal("System.TimeoutException" + "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", e.Message);

        // ProgramLogin does not throw on the lost link. It reports the link in its results: code
        // 0, dataOut 0 and a non-empty text.
        Assert.Equal(0, login.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out text));
        Assert.Equal(0, dataOut);
        Assert.NotEmpty(text);
        Assert.Equal(0, procesar.Procesar(new object[] { "job" }, out dataOut, out text));
        Assert.Equal(0, dataOut);
        Assert.NotEmpty(text);

        // Each reconnect meets a fresh server: Mono's listener may leave a second new link unserved.
        DropLink();
        // The retry runs a login with the empty user, the new server refuses it, and the refusal
        // text becomes the exception message.
        e = Assert.Throws<COMException>(() => refused.EjecutarSQL(new object[] { "select 1" }, out dataOut, out text));
        Assert.Equal("Login refused: the user is empty", e.Message);
    }

    [Fact]
    public void CallAfterDisposeIsComException()
    {
        var bridge = Login();
        bridge.Dispose();
        // Once the bridge is disposed, any further call raises a COMException.
        Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
    }
}
