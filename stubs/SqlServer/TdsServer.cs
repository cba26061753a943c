// Stands in for SQL Server: a TDS 7.4 listener on 127.0.0.1 that keeps each database in one SQLite file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public sealed class TdsServer : IDisposable
    {
        readonly string dataFolder;
        readonly int port;
        readonly List<TdsSession> sessions = new List<TdsSession>();
        TcpListener listener;
        long lastTransaction;
        /// <summary>
        /// Only this one login is accepted, with the name compared without case and the password
        /// compared exactly, whereas SQL Server checks a client against its own set of logins.
        /// </summary>
        internal readonly string Login, Password;

        public TdsServer(string dataFolder, int port, string login, string password)
        {
            this.dataFolder = Path.GetFullPath(dataFolder);
            this.port = port;
            Login = login;
            Password = password;
        }

        public int Port { get; private set; }

        public void Start()
        {
            Directory.CreateDirectory(dataFolder);
            if (Directory.GetFiles(dataFolder, "*.db").Length == 0) Seed();
            // This stub listens on the loopback address only, whereas SQL Server takes its
            // listening addresses from its configuration.
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "tds-accept" }.Start();
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    var session = new TdsSession(this, listener.AcceptTcpClient());
                    lock (sessions) sessions.Add(session);
                    session.Start();
                }
            }
            catch (Exception) { } // the listener was stopped
        }

        internal void Ended(TdsSession session) { lock (sessions) sessions.Remove(session); }

        internal long NextTransaction() => Interlocked.Increment(ref lastTransaction);

        // The file of a database, its name matched without case as SQL Server does; null when there is none.
        internal string DatabaseFile(string name) => Directory.GetFiles(dataFolder, "*.db")
            .FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));

        internal static SqliteConnection Open(string file)
        {
            var cn = new SqliteConnection("Data Source=" + file);
            cn.Open();
            Exec(cn, "PRAGMA foreign_keys=ON; PRAGMA busy_timeout=5000;");
            return cn;
        }

        internal static void Exec(SqliteConnection cn, string sql)
        {
            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        // Runs seed.sql (beside this assembly, where it was built: test runners shadow-copy the assembly alone):
        // each "-- database: A B" section runs in A.db, B.db, in order.
        void Seed()
        {
            string seed = Path.Combine(Path.GetDirectoryName(new Uri(typeof(TdsServer).Assembly.CodeBase).LocalPath), "seed.sql");
            string[] names = new string[0];
            var script = new StringBuilder();
            foreach (var line in File.ReadAllLines(seed).Concat(new[] { "-- database:" }))
            {
                var m = Regex.Match(line, @"^--\s*database:(.*)$");
                if (!m.Success) { script.AppendLine(line); continue; }
                foreach (var name in names)
                    using (var cn = Open(Path.Combine(dataFolder, name + ".db")))
                    {
                        Exec(cn, "PRAGMA journal_mode=WAL");
                        Exec(cn, "BEGIN;\n" + script + "\nCOMMIT;");
                    }
                names = m.Groups[1].Value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                script.Clear();
            }
        }

        public void Dispose()
        {
            listener?.Stop();
            TdsSession[] open;
            lock (sessions) open = sessions.ToArray();
            foreach (var s in open) s.Close();
        }
    }
}
