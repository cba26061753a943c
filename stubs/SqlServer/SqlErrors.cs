// Part of the SQL Server stand-in: turns SQLite failures into SQL Server's error numbers and messages.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    static class SqlErrors
    {
        const RegexOptions I = RegexOptions.IgnoreCase;

        // command(sql) gives a command on the session's database with the request's parameters bound.
        public static KeyValuePair<int, string> Describe(Exception e, string sql, string database, Func<string, SqliteCommand> command)
        {
            var unique = Regex.Match(e.Message, @"UNIQUE constraint failed: ([^\r\n]+)");
            bool foreign = e.Message.Contains("FOREIGN KEY constraint failed");
            // Any other failure gets 50000. A unique index also gets 2627 here, where SQL Server
            // gives 2601.
            int number = unique.Success ? 2627 : foreign ? 547 : 50000;
            string message = Regex.Replace(e.Message, @"\s*\r?\n\s*", ": ");
            try
            {
                if (unique.Success) message = Duplicate(unique.Groups[1].Value, sql, command);
                else if (foreign) message = ForeignKey(sql, database, command);
            }
            catch (Exception) { } // keep SQLite's own words
            return new KeyValuePair<int, string>(number, message);
        }

        static string Duplicate(string failed, string sql, Func<string, SqliteCommand> command)
        {
            var parts = failed.Split(',').Select(c => c.Trim().Split('.')).ToList(); // "Table.Column, ..."
            string table = parts[0][0];
            var cols = parts.Select(p => p[1]).ToList();
            var info = Rows(command($"PRAGMA table_info([{table}])")); // cid, name, type, notnull, default, pk
            var pk = info.Where(r => Convert.ToInt64(r[5]) > 0).OrderBy(r => Convert.ToInt64(r[5])).Select(r => (string)r[1]);
            bool isPk = pk.SequenceEqual(cols, StringComparer.OrdinalIgnoreCase);
            var named = Regex.Match(Create(table, command), @"CONSTRAINT\s+\[?(\w+)\]?\s+" + (isPk ? @"PRIMARY\s+KEY" : "UNIQUE"), I);
            // An unnamed constraint gets PK_ or UQ_ plus the table name, where SQL Server
            // generates its own name with a hex suffix.
            string name = named.Success ? named.Groups[1].Value : (isPk ? "PK_" : "UQ_") + table;
            string message = $"Violation of {(isPk ? "PRIMARY KEY" : "UNIQUE KEY")} constraint '{name}'. Cannot insert duplicate key in object 'dbo.{table}'.";
            string key = DuplicateKey(sql, table, cols, info.Select(r => (string)r[1]).ToList(), command);
            return key == null ? message : message + $" The duplicate key value is ({key}).";
        }

        // The key of the inserted row that already exists: INSERT's VALUES/SELECT part runs on its own.
        static string DuplicateKey(string sql, string table, List<string> cols, List<string> tableCols, Func<string, SqliteCommand> command)
        {
            var insert = Regex.Match(sql, @"^\s*INSERT\s+(?:INTO\s+)?\[?(\w+)\]?\s*(?:\(([^)]*)\))?\s*((?:VALUES|SELECT)\b.*)$", I | RegexOptions.Singleline);
            if (!insert.Success) return null;
            var names = insert.Groups[2].Success ? insert.Groups[2].Value.Split(',').Select(n => n.Trim().Trim('[', ']')).ToList() : tableCols;
            var at = cols.Select(c => names.FindIndex(n => n.Equals(c, StringComparison.OrdinalIgnoreCase))).ToArray();
            if (at.Any(i => i < 0)) return null;
            var keys = Rows(command(insert.Groups[3].Value)).Select(r => at.Select(i => r[i]).ToArray()).ToList();
            var found = keys.FirstOrDefault(k =>
            {
                using (var cmd = command($"SELECT 1 FROM [{table}] WHERE " + string.Join(" AND ", cols.Select((c, i) => $"[{c}] = @dupkey{i}"))))
                {
                    for (int i = 0; i < k.Length; i++) cmd.Parameters.Add(new SqliteParameter("@dupkey" + i, k[i]));
                    return cmd.ExecuteScalar() != null;
                }
            }) ?? keys.FirstOrDefault();
            return found == null ? null : string.Join(", ", found.Select(v => v is DBNull ? "<NULL>" : Convert.ToString(v, CultureInfo.InvariantCulture)));
        }

        // Runs the statement again with foreign keys deferred and asks SQLite which row breaks which key.
        static string ForeignKey(string sql, string database, Func<string, SqliteCommand> command)
        {
            string kind = Regex.Match(sql, @"^\s*(\w+)").Groups[1].Value.ToUpperInvariant();
            string target = Regex.Match(sql, @"^\s*(?:INSERT\s+(?:INTO\s+)?|UPDATE\s+|DELETE\s+(?:FROM\s+)?)\[?(\w+)", I).Groups[1].Value;
            List<object[]> broken;
            Exec(command, "SAVEPOINT fk_lookup");
            try
            {
                Exec(command, "PRAGMA defer_foreign_keys=ON");
                Exec(command, sql);
                broken = Rows(command("PRAGMA foreign_key_check")); // table, rowid, parent, fkid
            }
            finally
            {
                Exec(command, "ROLLBACK TO fk_lookup");
                Exec(command, "RELEASE fk_lookup");
                Exec(command, "PRAGMA defer_foreign_keys=OFF");
            }
            if (broken.Count == 0) return $"The {kind} statement conflicted with a FOREIGN KEY constraint.";
            string child = (string)broken[0][0], parent = (string)broken[0][2];
            var fk = Rows(command($"PRAGMA foreign_key_list([{child}])")) // id, seq, table, from, to
                .Where(r => Convert.ToInt64(r[0]) == Convert.ToInt64(broken[0][3])).OrderBy(r => Convert.ToInt64(r[1])).ToList();
            var from = fk.Select(r => (string)r[3]).ToList();
            string name = Regex.Matches(Create(child, command), @"CONSTRAINT\s+\[?(\w+)\]?\s+FOREIGN\s+KEY\s*\(([^)]*)\)", I).Cast<Match>()
                .Where(m => m.Groups[2].Value.Split(',').Select(c => c.Trim().Trim('[', ']')).SequenceEqual(from, StringComparer.OrdinalIgnoreCase))
                .Select(m => m.Groups[1].Value).FirstOrDefault() ?? $"FK_{child}_{parent}";
            if (!child.Equals(target, StringComparison.OrdinalIgnoreCase)) // a parent row still referenced
                return $"The {kind} statement conflicted with the REFERENCE constraint \"{name}\". The conflict occurred in database \"{database}\", table \"dbo.{child}\", column '{from.Last()}'.";
            return $"The {kind} statement conflicted with the FOREIGN KEY constraint \"{name}\". The conflict occurred in database \"{database}\", table \"dbo.{parent}\", column '{fk.Last()[4] as string ?? from.Last()}'.";
        }

        static string Create(string table, Func<string, SqliteCommand> command) =>
            Rows(command($"SELECT sql FROM sqlite_master WHERE type = 'table' AND name = '{table.Replace("'", "''")}'")).Select(r => r[0] as string).FirstOrDefault() ?? "";

        static void Exec(Func<string, SqliteCommand> command, string sql)
        {
            using (var cmd = command(sql)) cmd.ExecuteNonQuery();
        }

        static List<object[]> Rows(SqliteCommand cmd)
        {
            var rows = new List<object[]>();
            using (cmd)
            using (var r = cmd.ExecuteReader())
                while (r.Read())
                {
                    var v = new object[r.FieldCount];
                    r.GetValues(v);
                    rows.Add(v);
                }
            return rows;
        }
    }
}
