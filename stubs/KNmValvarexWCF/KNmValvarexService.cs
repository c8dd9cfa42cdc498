// Stand-in for the Kactus application server (service IKNmValvarexWCF), which can't be had here.
// It answers every IKactusService call from one in-memory SQLite database, shared by all sessions.
// Usage: mono KNmValvarexWCF.exe PORT   (listens at net.tcp://localhost:PORT/KNmValvarexWCF)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KNmValvarexBD.ServiceReference;
using Mono.Data.Sqlite;

namespace KNmValvarexWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmValvarexService : IKactusService
    {
        static readonly SqliteConnection Db = Open();
        static readonly Dictionary<string, int> Rmt = new Dictionary<string, int>();

        bool loggedIn;
        string company = "";

        static void Main(string[] args)
        {
            Host(int.Parse(args[0]));
            Console.WriteLine("KNmValvarexWCF listening on net.tcp://localhost:" + args[0] + "/KNmValvarexWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Host(int port)
        {
            var host = new ServiceHost(typeof(KNmValvarexService));
            var endpoint = host.AddServiceEndpoint(typeof(IKactusService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KNmValvarexWCF");
            KnownTypesSerializerBehavior.Apply(endpoint.Contract);
            host.Open();
            return host;
        }

        static SqliteConnection Open()
        {
            var db = new SqliteConnection("Data Source=:memory:");
            db.Open();
            new SqliteCommand("CREATE TABLE SALIDAS (EMPRESA TEXT, PROGRAMA TEXT)", db).ExecuteNonQuery();
            return db;
        }

        static SqliteCommand Command(string sql, params object[] values)
        {
            var command = new SqliteCommand(sql, Db);
            foreach (var value in values)
                command.Parameters.Add(new SqliteParameter { Value = value });
            return command;
        }

        static int Execute(string sql, params object[] values)
        {
            lock (Db) return Command(sql, values).ExecuteNonQuery();
        }

        static object[] Rows(string sql, int max = -1)
        {
            var rows = new List<object>();
            lock (Db)
                using (var reader = Command(sql).ExecuteReader())
                    while ((max < 0 || rows.Count < max) && reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row.Select(v => v is DBNull ? null : v).ToArray());
                    }
            return rows.ToArray();
        }

        static string Names(string sql, int column)
        {
            return string.Join(",", Rows(sql).Select(r => ((object[])r)[column]));
        }

        void Check()
        {
            if (!loggedIn)
                throw new FaultException("La sesion no ha iniciado login");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            var user = pDataIN == null || pDataIN.Length == 0 ? "" : Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { user };
            pStError = user == "" ? "Debe indicar el usuario" : "";
            loggedIn = user != "";
            return loggedIn ? 0 : 1;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Check();
            company = Convert.ToString(pDataIN[0]);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Check();
            pDataOUT = Rows((string)pDataIN[0]);
            return pDataOUT.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Check();
            pDataOUT = null;
            pStError = "";
            try
            {
                pDataOUT = new object[] { Execute((string)pDataIN[0]) };
                return 0;
            }
            catch (SqliteException e)
            {
                pStError = e.Message;
                return 1;
            }
        }

        public DateTime BuscarFechaServidor()
        {
            Check();
            return DateTime.Now;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Check();
            lock (Rmt)
            {
                int last;
                Rmt.TryGetValue(company, out last);
                return Rmt[company] = last + 1;
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Check();
            Execute("INSERT INTO SALIDAS VALUES (?, ?)", company, pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Check();
            var folder = Path.GetDirectoryName(typeof(KNmValvarexService).Assembly.Location);
            pDataOUT = pArrPrograma.Select(p => (object)Path.Combine(folder, p + ".exe")).ToArray();
        }

        public object AS_GetProviderNames()
        {
            Check();
            return Names("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name", 0);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Check();
            return Names("PRAGMA table_info(" + ProviderName + ")", 1);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Check();
            var rows = Rows(CommandText == "" ? "SELECT * FROM " + ProviderName : CommandText, Count);
            RecsOut = rows.Length;
            return rows;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Check();
            Execute(CommandText);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Check();
            return Data;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Check();
            return Row;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Check();
            ErrorCount = 0;
            return null;
        }
    }
}
