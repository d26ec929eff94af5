/*
 * GARLAVEX.Stubs.SqlServer stands in for Microsoft SQL Server (the store's database server that
 * System.Data.SqlClient connects to). It is a small TDS 7.4 server on 127.0.0.1 that keeps each
 * database as one SQLite file (Mono.Data.Sqlite) in a data folder and runs the T-SQL the project
 * sends on it: SQL batches, sp_executesql and stored procedures over RPC with output parameters
 * and return status, transactions with savepoints, the catalog queries (sysobjects, syscolumns,
 * sysindexes, sysconstraints, object_id, ServerProperty), procedures and triggers kept as text,
 * CREATE DATABASE and BACKUP DATABASE (a copy of the file).
 *
 * Start:  mono GARLAVEX.Stubs.SqlServer.exe [--port 14330] [--data /tmp/sqldata]
 *                [--password Garlavex1!] [--seed pos-seed.sql] [--no-create] [--verbose]
 * Login:  "Data Source=127.0.0.1,14330;Initial Catalog=<db>;User ID=sa;Password=Garlavex1!"
 * Only the login 'sa' with the --password is accepted. A database named at login that has no file
 * yet is created empty and, with --seed, filled by that T-SQL script (the point-of-sale tables,
 * pos-seed.sql beside this file); "master" is never seeded. --no-create makes USE of an unknown
 * database an error (logins still create it). --verbose logs each statement to stderr.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mono.Data.Sqlite;

namespace GARLAVEX.Stubs.SqlServer
{
    [SqliteFunction(Name = "tsql_newid", Arguments = 0, FuncType = FunctionType.Scalar)]
    class NewIdFunction : SqliteFunction
    {
        public override object Invoke(object[] args) { return Guid.NewGuid().ToString().ToUpperInvariant(); }
    }

    class Server
    {
        public string DataDir = "sqldata", Password = "Garlavex1!", SeedFile;
        public bool CreateOnUse = true, Verbose;
        readonly object seedLock = new object();

        public string DbPath(string db)
        {
            foreach (char c in Path.GetInvalidFileNameChars()) db = db.Replace(c, '_');
            return Path.Combine(DataDir, db.ToLowerInvariant() + ".db");
        }

        /// <summary>Backup paths may be Windows paths: C:\x\y.bak becomes /x/y.bak.</summary>
        public string MapPath(string p)
        {
            p = p.Replace('\\', '/');
            if (p.Length > 1 && p[1] == ':') p = p.Substring(2);
            return p;
        }

        public void Seed(Session s, string db)
        {
            if (SeedFile == null || db.Equals("master", StringComparison.OrdinalIgnoreCase)) return;
            lock (seedLock)
            {
                var saveOut = s.Out;
                s.Out = new TokenWriter();
                try { s.Exec(File.ReadAllText(SeedFile), new Scope()); }
                finally { s.Out = saveOut; }
            }
            Console.Error.WriteLine("seeded database {0} from {1}", db, SeedFile);
        }

        static int Main(string[] args)
        {
            var srv = new Server();
            int port = 14330;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--data": srv.DataDir = args[++i]; break;
                    case "--password": srv.Password = args[++i]; break;
                    case "--seed": srv.SeedFile = Path.GetFullPath(args[++i]); break;
                    case "--no-create": srv.CreateOnUse = false; break;
                    case "--verbose": srv.Verbose = true; break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }
            Directory.CreateDirectory(srv.DataDir);
            SqliteFunction.RegisterFunction(typeof(NewIdFunction));
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:{0}, data in {1}", port, Path.GetFullPath(srv.DataDir));
            while (true)
            {
                var client = listener.AcceptTcpClient();
                client.NoDelay = true;
                var conn = new TdsConnection(client, srv);
                new Thread(conn.Run) { IsBackground = true }.Start();
            }
        }
    }
}
