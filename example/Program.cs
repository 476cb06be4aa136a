/*
 * Console client that takes host, port, user and password from the command line and points a
 * KFdPrcco at that server. Set_Appserver has to run before ProgramLogin. The date, record and SQL
 * calls are made only after a login that returns status 0. Each result is printed, and the login
 * status becomes the exit code.
 */
using System;
using KFdPrccoBD;

namespace Example
{
    /// <summary>
    /// Does the COM client's part: connects, logs in, and asks for the server's date, some
    /// records and an SQL result.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Any argument count other than four prints the usage line and exits with 2. That
            // keeps it apart from the login statuses 0 and 1.
            if (args.Length != 4)
            {
                Console.Error.WriteLine("uso: mono Example.exe <host> <puerto> <usuario> <clave>");
                return 2;
            }
            KFdPrcco cliente = new KFdPrcco();
            // This has to come before any call: the tests show a call made before it fails with a
            // NullReferenceException wrapped in a COMException.
            cliente.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            int estado = cliente.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + estado + " " + error);
            if (estado == 0)
            {
                Console.WriteLine("BuscarFechaServidor: " + cliente.BuscarFechaServidor());

                int registros;
                object parametros = args[2];
                object owner = "";
                object resultado = cliente.AS_GetRecords("Usuarios", -1, out registros, 0, "WHERE USUARIO = :p", ref parametros, ref owner);
                Console.WriteLine("AS_GetRecords: " + resultado);

                object filas;
                cliente.EjecutarSQL(new object[] { "SELECT * FROM USUARIOS WHERE USUARIO = :usuario", args[2] }, out filas, out error);
                // filas is cast to object[] and only its first element is printed. The tests
                // expect a one-element array holding the server's echo.
                Console.WriteLine("EjecutarSQL: " + ((object[])filas)[0] + " " + error);
            }
            // Dispose runs whether or not the login succeeded. Exit code 0 means success, and 1
            // means an empty user or password.
            cliente.Dispose();
            return estado;
        }
    }
}
