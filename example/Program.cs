// What a MIDAS client of the COM class KNmValvarexBD.KNmValvarex does.
// Usage: mono Example.exe [server:port] [path] [user]
using System;
using KNmValvarexBD;

/// <summary>
/// Drives one KNmValvarex session from the command line: it targets the given or default server and
/// path, logs in, selects company 01, creates and fills a fresh table, prints the rows read back,
/// then prints a counter value and the server's date.
/// </summary>
class Program
{
    static void Main(string[] args)
    {
        var server = args.Length > 0 ? args[0] : "localhost:8090";
        var path = args.Length > 1 ? args[1] : "KNmValvarexWCF";
        var user = args.Length > 2 ? args[2] : "ADMIN";
        object data;
        string error;

        using (var valvarex = new KNmValvarex())
        {
            valvarex.Set_Appserver(server, path);
            var login = valvarex.ProgramLogin(new object[] { user }, out data, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + error);
            // Any nonzero result ends the run here, so no call below is made without a login.
            if (login != 0)
                return;
            valvarex.AsignaEmpresa(new object[] { "01" });
            // Ticks makes the table name differ between runs, so CREATE TABLE does not meet a
            // table left by an earlier run.
            var table = "EJEMPLO" + DateTime.Now.Ticks;
            foreach (var sql in new[] { "CREATE TABLE " + table + " (CODIGO INTEGER, NOMBRE TEXT)",
                                        "INSERT INTO " + table + " VALUES (1, 'Valvula')",
                                        "INSERT INTO " + table + " VALUES (2, 'Llave')" })
            {
                var result = valvarex.EjecutarSQL(new object[] { sql }, out data, out error);
                Console.WriteLine("EjecutarSQL: " + result + " " + error + " (" + ((object[])data)[0] + " filas) " + sql);
            }
            Console.WriteLine("Generic: " + valvarex.Generic(new object[] { "SELECT * FROM " + table }, out data) + " filas");
            // Generic leaves one object array per row in data.
            foreach (object[] row in (object[])data)
                Console.WriteLine("  " + string.Join(" | ", row));
            Console.WriteLine("GenerarRMT: " + valvarex.GenerarRMT(new object[0]));
            Console.WriteLine("BuscarFechaServidor: " + valvarex.BuscarFechaServidor());
        }
    }
}
