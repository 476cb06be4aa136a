/*
 * xUnit builds a new instance for each test, so every test gets its own port, host and client. The
 * tests log in as "ana" through Set_Appserver and then ProgramLogin. Each then checks a KFdPrcco
 * result against the server's echo, which is the session user followed by the arguments joined by
 * '|'. Reiniciar replaces the host on the same port to drop the session, and Salida captures what
 * the in-process server prints.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KFdPrccoBD;
using Xunit;

/// <summary>
/// Calls KFdPrcco as the COM client does, against the stand-in server hosted in-process.
/// </summary>
public class KFdPrccoTests : IDisposable
{
    private readonly string port;
    private ServiceHost host;
    private readonly KFdPrcco cliente = new KFdPrcco();

    public KFdPrccoTests()
    {
        // Port 0 lets the operating system pick a free loopback port. Its number is kept and the
        // listener is stopped so that Abrir can bind it.
        TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
        libre.Start();
        port = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
        libre.Stop();
        host = AppServer.Program.Abrir(port);
    }

    public void Dispose()
    {
        // Abort drops open sessions at once rather than waiting for a graceful close.
        host.Abort();
    }

    /// <summary>
    /// The password is a parameter so the tests can see both status 0 and status 1, which an empty
    /// password gives.
    /// </summary>
    private int Login(string clave, out object datos, out string error)
    {
        cliente.Set_Appserver("localhost", port);
        return cliente.ProgramLogin(new object[] { "ana", clave }, out datos, out error);
    }

    private void Login()
    {
        object datos;
        string error;
        Assert.Equal(0, Login("secreto", out datos, out error));
    }

    /// <summary>
    /// The new host has no session, so the server no longer knows the user. The client's next call
    /// finds its old channel broken.
    /// </summary>
    private void Reiniciar()
    {
        host.Abort();
        host = AppServer.Program.Abrir(port);
    }

    private static string Salida(Action llamada)
    {
        // Console.Out is swapped because the server runs in this process and prints through
        // Console. The finally block restores it even if llamada throws.
        TextWriter anterior = Console.Out;
        StringWriter salida = new StringWriter();
        Console.SetOut(salida);
        try
        {
            llamada();
        }
        finally
        {
            Console.SetOut(anterior);
        }
        return salida.ToString();
    }

    [Fact]
    public void Connect_then_Dispose_closes_the_channel()
    {
        Login();
        cliente.Dispose();
        // After Dispose, the client reports the failure as a COMException whose message names the
        // .NET exception type.
        COMException ex = Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
        Assert.Contains("ObjectDisposedException", ex.Message);
    }

    [Fact]
    public void ProgramLogin_gives_status_data_and_error_text()
    {
        object datos;
        string error;
        Assert.Equal(0, Login("secreto", out datos, out error));
        Assert.Equal(new object[] { "ana" }, datos);
        Assert.Equal(1, Login("", out datos, out error));
        Assert.Equal("Usuario o clave vacios", error);
    }

    [Fact]
    public void AS_GetRecords_sends_the_command_and_params()
    {
        Login();
        int recs;
        object parametros = new object[] { "a", 2 };
        object owner = "o";
        // Traced: user ana, provider Clientes, Count 5, Options 1, then WHERE X. The params {"a",
        // 2} are joined by ',' into "a,2", and the owner is "o".
        Assert.Equal("ana|Clientes|5|1|WHERE X|a,2|o", cliente.AS_GetRecords("Clientes", 5, out recs, 1, "WHERE X", ref parametros, ref owner));
        // RecsOut is 5 because the server sets it to Count. The ref Params comes back as an empty
        // string.
        Assert.Equal(5, recs);
        Assert.Equal("", parametros);
    }

    [Fact]
    public void AS_ApplyUpdates_gives_DBNull_for_a_null_result()
    {
        Login();
        int errores;
        object owner = null;
        // The server returns null, and the client hands back DBNull.Value instead. The owner
        // receives the echo of provider, delta and MaxErrors -1.
        Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("Clientes", "delta", -1, out errores, ref owner));
        Assert.Equal(0, errores);
        Assert.Equal("ana|Clientes|delta|-1", owner);
    }

    [Fact]
    public void Provider_requests_reach_the_server()
    {
        Login();
        object owner = "o";
        // There are no parts, so the echo ends right after the '|': "ana|".
        Assert.Equal("ana|", cliente.AS_GetProviderNames());
        Assert.Equal("ana|Clientes|o", cliente.AS_GetParams("Clientes", ref owner));
        // The array arrives as the server's params list, so its elements become separate parts:
        // "x|y", not "x,y".
        Assert.Equal("ana|Clientes|x|y", cliente.AS_DataRequest("Clientes", new object[] { "x", "y" }));
        Assert.Equal("ana|Clientes|fila|3|o", cliente.AS_RowRequest("Clientes", "fila", 3, ref owner));
    }

    [Fact]
    public void AS_Execute_runs_the_provider_command()
    {
        Login();
        object parametros = "p";
        object owner = null;
        cliente.AS_Execute("Clientes", "BORRAR", ref parametros, ref owner);
        Assert.Equal("ana|Clientes|BORRAR|p", owner);
    }

    [Fact]
    public void Generic_forwards_the_array()
    {
        Login();
        object salida;
        // The status is the input length, 2. The output is a one-element array holding the echo.
        Assert.Equal(2, cliente.Generic(new object[] { "a", "b" }, out salida));
        Assert.Equal(new object[] { "ana|a|b" }, salida);
    }

    [Fact]
    public void BuscarFechaServidor_gives_the_server_clock()
    {
        Login();
        // The server clock is this process's clock, so it lies within a minute of the test's.
        Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void EjecutarSQL_gives_the_result()
    {
        Login();
        object filas;
        string error;
        Assert.Equal(0, cliente.EjecutarSQL(new object[] { "SELECT :a", 1 }, out filas, out error));
        Assert.Equal(new object[] { "ana|SELECT :a|1" }, filas);
        Assert.Equal("", error);
    }

    [Fact]
    public void BuscarPathProgramaArreglo_gives_the_paths()
    {
        Login();
        object paths;
        cliente.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "q", "T", "U", out paths);
        // Each program name P becomes "/T/U/P?q", built from type, user and query.
        Assert.Equal(new object[] { "/T/U/P1?q", "/T/U/P2?q" }, paths);
    }

    [Fact]
    public void ActualizarSalidas_and_AsignaEmpresa_reach_the_server()
    {
        Login();
        // These calls return nothing, so the test reads what the server printed.
        Assert.Contains("ActualizarSalidas ana|P7", Salida(() => cliente.ActualizarSalidas("P7")));
        Assert.Contains("AsignaEmpresa ana|E1", Salida(() => cliente.AsignaEmpresa(new object[] { "E1" })));
    }

    [Fact]
    public void GenerarRMT_gives_the_server_status()
    {
        Login();
        // The status is the number of items sent, 3.
        Assert.Equal(3, cliente.GenerarRMT(new object[] { "a", "b", "c" }));
    }

    [Fact]
    public void Reconnect_replays_the_login_where_the_call_says_so()
    {
        Login();
        Reiniciar();
        int n;
        object parametros = "p";
        object owner = "o";
        // This succeeds after the restart with "ana" in the echo, so the login was replayed on the
        // new channel. The null CommandText arrives as the empty part between 0 and p.
        Assert.Equal("ana|C|1|0||p|o", cliente.AS_GetRecords("C", 1, out n, 0, null, ref parametros, ref owner));
        // A delta or a statement is not sent again, since the server may have applied it: the
        // client is told, and its next call goes through the rebuilt channel.
        Reiniciar();
        // The first call fails with the timeout message. The retry at the next line succeeds, and
        // its owner echo shows the rebuilt channel is logged in.
        COMException delta = Assert.Throws<COMException>(() => cliente.AS_ApplyUpdates("C", "d", 0, out n, ref owner));
        Assert.Contains("El tiempo de inactividad ha sido superado", delta.Message);
        Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("C", "d", 0, out n, ref owner));
        Assert.Equal("ana|C|d|0", owner);
        Reiniciar();
        object filas;
        string error;
        COMException sql = Assert.Throws<COMException>(() => cliente.EjecutarSQL(new object[] { "SELECT 1" }, out filas, out error));
        Assert.Contains("El tiempo de inactividad ha sido superado", sql.Message);
        cliente.EjecutarSQL(new object[] { "SELECT 1" }, out filas, out error);
        Assert.Equal(new object[] { "ana|SELECT 1" }, filas);

        Reiniciar();
        // Generic and BuscarFechaServidor are not replayed either, so each fails after a restart.
        // Login is called again in between so the last check starts from a live session.
        COMException generic = Assert.Throws<COMException>(() => cliente.Generic(new object[] { "a" }, out filas));
        Assert.Contains("El tiempo de inactividad ha sido superado", generic.Message);
        Login();
        Reiniciar();
        COMException fecha = Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
        Assert.Contains("El tiempo de inactividad ha sido superado", fecha.Message);
    }

    [Fact]
    public void Errors_reach_the_client_as_COMException()
    {
        // Without Set_Appserver there is no channel, and the call fails with a COMException naming
        // NullReferenceException.
        COMException sinCanal = Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
        Assert.Contains("NullReferenceException", sinCanal.Message);
        Login();
        // A FaultException's text reaches the client as the COMException message, unchanged.
        COMException falla = Assert.Throws<COMException>(() => cliente.AS_DataRequest("", DBNull.Value));
        Assert.Equal("El nombre del proveedor esta vacio", falla.Message);
        object salida;
        // A string where Generic expects an array throws InvalidCastException directly.
        // BuscarPathProgramaArreglo instead wraps the same error in a COMException.
        Assert.Throws<InvalidCastException>(() => cliente.Generic("a", out salida));
        COMException cast = Assert.Throws<COMException>(() => cliente.BuscarPathProgramaArreglo("a", "", "", "", out salida));
        Assert.Contains("InvalidCastException", cast.Message);
    }

    [Fact]
    public void Null_and_DBNull_are_normalised()
    {
        Login();
        int n;
        object parametros = DBNull.Value;
        object owner = "";
        // Traced: Count 0 and Options 0, then three empty parts for the null command, the DBNull
        // params and the empty owner.
        Assert.Equal("ana|C|0|0|||", cliente.AS_GetRecords("C", 0, out n, 0, null, ref parametros, ref owner));
        Assert.Equal("", parametros);
        object salida;
        // DBNull becomes a one-element array whose element prints empty. That gives status 1 and
        // "ana|".
        Assert.Equal(1, cliente.Generic(DBNull.Value, out salida));
        Assert.Equal(new object[] { "ana|" }, salida);
        // DBNull arrives as a single part that prints empty, so the echo ends "C|".
        Assert.Equal("ana|C|", cliente.AS_DataRequest("C", DBNull.Value));
    }
}
