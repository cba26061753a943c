// Part of the SQL Server stand-in: one client connection (login, batches, sp_executesql, transactions) over SQLite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    sealed class TdsSession
    {
        readonly TdsServer server;
        readonly TcpClient client;
        readonly Stream net;
        Thread thread;
        SqliteConnection db;
        string database, loginDatabase;
        long transaction;
        int packetSize = 4096;

        public TdsSession(TdsServer server, TcpClient client)
        {
            this.server = server;
            this.client = client;
            net = client.GetStream();
        }

        public void Start()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "tds-session" };
            thread.Start();
        }

        public void Close()
        {
            client.Close();
            thread?.Join(3000);
        }

        void Run()
        {
            try
            {
                for (byte[] msg; (msg = Receive(out int type, out int status)) != null;)
                {
                    if ((status & 0x08) != 0 && db != null) Reset();
                    var w = new TdsWriter();
                    bool open = true;
                    switch (type)
                    {
                        case 0x12: PreLogin(w); break;
                        case 0x10: open = Login(msg, w); break;
                        case 0x01: Batch(msg, w); break;
                        case 0x03: Rpc(msg, w); break;
                        case 0x0E: Transaction(msg, w); break;
                        case 0x06: w.Done(0xFD, 0x20, 0, 0); break; // attention acknowledged
                        default: w.Error(50000, "Request type " + type + " is not supported."); w.Done(0xFD, 0x02, 0, 0); break;
                    }
                    Send(w.ToArray());
                    if (!open) break;
                    if (type == 0x10) packetSize = Math.Max(512, Math.Min(32767, BitConverter.ToInt32(msg, 8)));
                }
            }
            catch (Exception e) when (!(e is IOException || e is SocketException || e is ObjectDisposedException))
            {
                Console.Error.WriteLine("tds session: " + e);
            }
            catch (Exception) { } // the client went away
            finally
            {
                db?.Dispose();
                client.Close();
                server.Ended(this);
            }
        }

        byte[] Receive(out int type, out int status)
        {
            var body = new MemoryStream();
            type = status = -1;
            while (true)
            {
                var head = ReadExact(8);
                if (head == null) return null;
                if (type < 0) { type = head[0]; status = head[1]; }
                var part = ReadExact((head[2] << 8 | head[3]) - 8);
                if (part == null) return null;
                body.Write(part, 0, part.Length);
                if ((head[1] & 0x01) != 0) return body.ToArray();
            }
        }

        byte[] ReadExact(int n)
        {
            var b = new byte[n];
            for (int got = 0, k; got < n; got += k)
                if ((k = net.Read(b, got, n - got)) <= 0) return null;
            return b;
        }

        // Tabular reply (type 4) split at the packet size; the last packet carries end-of-message.
        void Send(byte[] payload)
        {
            int off = 0, id = 1;
            do
            {
                int n = Math.Min(packetSize - 8, payload.Length - off), len = n + 8;
                var packet = new byte[len];
                packet[0] = 4; packet[1] = (byte)(off + n >= payload.Length ? 1 : 0);
                packet[2] = (byte)(len >> 8); packet[3] = (byte)len; packet[6] = (byte)id++;
                Buffer.BlockCopy(payload, off, packet, 8, n);
                net.Write(packet, 0, len);
                off += n;
            } while (off < payload.Length);
        }

        static void PreLogin(TdsWriter w)
        {
            // VERSION, ENCRYPTION = not supported, INSTOPT, THREADID (empty), MARS off
            byte[][] data = { new byte[] { 16, 0, 0x03, 0xE8, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            int off = data.Length * 5 + 1;
            for (int i = 0; i < data.Length; i++)
            {
                w.U8(i); w.U8(off >> 8); w.U8(off); w.U8(0); w.U8(data[i].Length);
                off += data[i].Length;
            }
            w.U8(0xFF);
            foreach (var d in data) w.Bytes(d);
        }

        static string Field(byte[] p, int at) => Encoding.Unicode.GetString(p, BitConverter.ToUInt16(p, at), BitConverter.ToUInt16(p, at + 2) * 2);

        bool Login(byte[] p, TdsWriter w)
        {
            string user = Field(p, 40), requested = Field(p, 68);
            var pw = new byte[BitConverter.ToUInt16(p, 46) * 2];
            for (int i = 0, at = BitConverter.ToUInt16(p, 44); i < pw.Length; i++)
            {
                int b = p[at + i] ^ 0xA5;
                pw[i] = (byte)(b << 4 | b >> 4);
            }
            bool known = string.Equals(user, server.Login, StringComparison.OrdinalIgnoreCase) && Encoding.Unicode.GetString(pw) == server.Password;
            string name = Resolve(requested);
            if (!known || name == null)
            {
                // SQL Server reports a database that cannot be opened at login with error 4060.
                // This stub uses 18456 for that case as well as for a bad login.
                w.Error(18456, known ? $"Cannot open database \"{requested}\" requested by the login. The login failed." : $"Login failed for user '{user}'.");
                w.Done(0xFD, 0x02, 0, 0);
                return false;
            }
            Use(name);
            loginDatabase = name;
            w.EnvChange(1, TdsWriter.Var(name), TdsWriter.Var("master"));
            w.EnvChange(7, TdsWriter.Var(TdsWriter.Collation), TdsWriter.Var(new byte[0]));
            w.EnvChange(2, TdsWriter.Var("us_english"), TdsWriter.Var(""));
            w.LoginAck();
            w.EnvChange(4, TdsWriter.Var(Math.Max(512, Math.Min(32767, BitConverter.ToInt32(p, 8))).ToString()), TdsWriter.Var("4096"));
            w.Done(0xFD, 0, 0, 0);
            return true;
        }

        // A database's own name (as its file spells it), "master" for none, null when unknown.
        string Resolve(string name)
        {
            if (name == "" || name.Equals("master", StringComparison.OrdinalIgnoreCase)) return "master";
            string file = server.DatabaseFile(name);
            return file == null ? null : Path.GetFileNameWithoutExtension(file);
        }

        void Use(string name)
        {
            // Unlike SQL Server's persistent master with its system tables, master here is a new,
            // empty in-memory SQLite database for each session, so anything written to it is lost
            // when the session switches away or ends.
            var cn = TdsServer.Open(name == "master" ? ":memory:" : server.DatabaseFile(name));
            db?.Dispose();
            db = cn;
            database = name;
        }

        // Reset flag of a pooled connection: drop an open transaction and go back to the login's database.
        void Reset()
        {
            // SQL Server's connection reset also clears session state such as temporary tables and
            // SET options. This only rolls back an open transaction and returns to the login's
            // database.
            if (transaction != 0) Rollback();
            if (database != loginDatabase) Use(loginDatabase);
        }

        void Rollback()
        {
            try { TdsServer.Exec(db, "ROLLBACK"); } catch (SqliteException) { } // SQLite may have ended it already
            transaction = 0;
        }

        static int Headers(byte[] p) => BitConverter.ToInt32(p, 0); // ALL_HEADERS total length

        void Batch(byte[] p, TdsWriter w)
        {
            string sql = Encoding.Unicode.GetString(p, Headers(p), p.Length - Headers(p));
            // Only a batch that is a lone USE statement switches database. Unlike SQL Server, a
            // USE inside a longer batch is passed on with the rest of the statements.
            var use = Regex.Match(sql, @"^\s*use\s+\[?([^\]\s;]+)\]?\s*;?\s*$", RegexOptions.IgnoreCase);
            if (!use.Success) { Run(sql, new List<KeyValuePair<string, object>>(), w, false); return; }
            string name = Resolve(use.Groups[1].Value), old = database;
            if (name == null)
            {
                w.Error(911, $"Database '{use.Groups[1].Value}' does not exist. Make sure that the name is entered correctly.");
                w.Done(0xFD, 0x02, 0, 0);
                return;
            }
            Use(name);
            w.EnvChange(1, TdsWriter.Var(name), TdsWriter.Var(old));
            w.Done(0xFD, 0, 0, 0);
        }

        // RPC: only sp_executesql (id 10) with the statement, the declarations, then the named parameters.
        void Rpc(byte[] p, TdsWriter w)
        {
            var r = new TdsReader(p, Headers(p));
            int nameLength = r.U16();
            string proc = nameLength == 0xFFFF ? "#" + r.U16() : r.Text(nameLength);
            r.U16(); // option flags
            var values = new List<KeyValuePair<string, object>>();
            while (r.More)
            {
                string name = r.Text(r.U8());
                r.U8(); // status flags
                values.Add(new KeyValuePair<string, object>(name, r.Value()));
            }
            if (proc != "#10" && !proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || values.Count == 0)
            {
                w.Error(2812, $"Could not find stored procedure '{proc}'.");
                w.Done(0xFE, 0x02, 0, 0);
                return;
            }
            Run(Convert.ToString(values[0].Value), values.Skip(2).ToList(), w, true);
        }

        // Each statement gives its result set or row count; the first failure ends the batch with an ERROR.
        void Run(string batch, IList<KeyValuePair<string, object>> prms, TdsWriter w, bool rpc)
        {
            int token = rpc ? 0xFF : 0xFD;
            var statements = SqlTranslator.Split(batch);
            Func<string, SqliteCommand> command = text => Command(text, prms);
            for (int i = 0; i < statements.Count; i++)
            {
                string sql = SqlTranslator.Translate(statements[i], out var bits);
                try
                {
                    Statement(command(sql), bits, w, token, rpc || i < statements.Count - 1 ? 0x01 : 0);
                }
                catch (Exception e)
                {
                    // The first failing statement ends the whole batch and skips the statements
                    // after it. SQL Server goes on to the next statement after many
                    // statement-level errors.
                    var error = SqlErrors.Describe(e, sql, database, command);
                    w.Error(error.Key, error.Value);
                    w.Done(rpc ? 0xFE : 0xFD, 0x02, 0, 0);
                    return;
                }
            }
            if (rpc)
            {
                w.U8(0x79); w.I32(0); // RETURNSTATUS
                w.Done(0xFE, 0, 0, 0);
            }
            else if (statements.Count == 0) w.Done(0xFD, 0, 0, 0);
        }

        static void Statement(SqliteCommand cmd, HashSet<string> bits, TdsWriter w, int token, int more)
        {
            using (cmd)
            using (var r = cmd.ExecuteReader())
            {
                if (r.FieldCount == 0)
                {
                    bool dml = Regex.IsMatch(cmd.CommandText, @"^\s*(INSERT|UPDATE|DELETE|REPLACE)\b", RegexOptions.IgnoreCase);
                    w.Done(token, more | (dml ? 0x10 : 0), 0, dml ? r.RecordsAffected : 0);
                    return;
                }
                var names = Enumerable.Range(0, r.FieldCount).Select(r.GetName).ToList();
                var declared = Enumerable.Range(0, r.FieldCount).Select(i => r.GetDataTypeName(i) ?? "").ToList();
                var types = Enumerable.Range(0, r.FieldCount).Select(r.GetFieldType).ToList();
                var rows = new List<object[]>();
                while (r.Read())
                {
                    var v = new object[r.FieldCount];
                    r.GetValues(v);
                    rows.Add(v);
                }
                var cols = names.Select((n, i) => Column.Describe(n, declared[i], types[i], rows, i, bits.Contains(n))).ToList();
                w.Columns(cols);
                foreach (var row in rows) w.Row(cols, row);
                w.Done(token, more | 0x10, 0xC1, rows.Count);
            }
        }

        // A command on the current database with every request parameter bound (SQLite ignores unused ones).
        SqliteCommand Command(string sql, IEnumerable<KeyValuePair<string, object>> prms)
        {
            var cmd = db.CreateCommand();
            cmd.CommandText = sql;
            foreach (var p in prms) cmd.Parameters.Add(new SqliteParameter(p.Key, ToSqlite(p.Value)));
            return cmd;
        }

        static object ToSqlite(object v)
        {
            switch (v)
            {
                case bool b: return b ? 1L : 0L;
                case decimal d: return (double)d;
                case float f: return (double)f;
                case DateTime t: return t.ToString("yyyy-MM-dd HH:mm:ss.FFF", CultureInfo.InvariantCulture);
                case Guid g: return g.ToString().ToUpperInvariant();
                default: return v;
            }
        }

        // Transaction manager request: 5 begin, 7 commit, 8 rollback; the descriptor goes back in ENVCHANGE 8/9/10.
        void Transaction(byte[] p, TdsWriter w)
        {
            int type = BitConverter.ToUInt16(p, Headers(p));
            var none = TdsWriter.Var(new byte[0]);
            try
            {
                // Only begin, commit and rollback are handled. Save points and the other
                // transaction manager requests that SQL Server accepts are refused here with error
                // 50000.
                if (type == 5)
                {
                    TdsServer.Exec(db, "BEGIN IMMEDIATE");
                    transaction = server.NextTransaction();
                    w.EnvChange(8, TdsWriter.Var(BitConverter.GetBytes(transaction)), none);
                }
                else if (type == 7 || type == 8)
                {
                    var old = TdsWriter.Var(BitConverter.GetBytes(transaction));
                    if (type == 7) { TdsServer.Exec(db, "COMMIT"); transaction = 0; }
                    else Rollback();
                    w.EnvChange(type == 7 ? 9 : 10, none, old);
                }
                else throw new NotSupportedException("Transaction request " + type + " is not supported.");
                w.Done(0xFD, 0, 0, 0);
            }
            catch (Exception e)
            {
                w.Error(50000, e.Message);
                w.Done(0xFD, 0x02, 0, 0);
            }
        }
    }
}
