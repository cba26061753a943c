// Part of the SQL Server stand-in: rewrites the T-SQL this project sends into SQLite's dialect.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    static class SqlTranslator
    {
        const RegexOptions I = RegexOptions.IgnoreCase;
        static readonly Regex Quoted = new Regex(@"(?:(?<!\w)[Nn])?'(?:[^']|'')*'|--[^\r\n]*|/\*[\s\S]*?\*/");
        static readonly Regex Mark = new Regex("\u0001(\\d+)\u0002");
        static readonly Regex ListEnd = new Regex(@"\G(?:FROM|WHERE|GROUP|ORDER|UNION|HAVING|INTO|EXCEPT|INTERSECT|LIMIT)\b", I);
        static readonly Regex AliasItem = new Regex(@"^(\s*(?:DISTINCT\s+)?)(\[[^\]]+\]|[A-Za-z_]\w*)\s*=(?![=<>])\s*(.+?)(\s*)$", I | RegexOptions.Singleline);

        // Replaces string literals by numbered marks (and comments by a space) so that no rewrite touches them.
        static string Protect(string sql, List<string> literals) => Quoted.Replace(sql, m =>
        {
            if (m.Value[0] == '-' || m.Value[0] == '/') return " ";
            literals.Add(m.Value);
            return "\u0001" + (literals.Count - 1) + "\u0002";
        });

        static string Restore(string s, List<string> literals, bool plain) => Mark.Replace(s, m =>
        {
            string lit = literals[int.Parse(m.Groups[1].Value)];
            return plain ? lit.Substring(lit.IndexOf('\'')) : lit; // N'...' -> '...'
        });

        // The statements of a batch, split at semicolons outside literals and comments.
        public static List<string> Split(string batch)
        {
            var literals = new List<string>();
            return Protect(batch, literals).Split(';').Where(s => s.Trim().Length > 0).Select(s => Restore(s, literals, false)).ToList();
        }

        // One statement in SQLite's words; bitColumns names the columns selected as CAST(... AS BIT).
        public static string Translate(string sql, out HashSet<string> bitColumns)
        {
            var literals = new List<string>();
            string s = Protect(sql, literals);
            // Table hints are dropped, so NOLOCK, UPDLOCK and the rest leave only SQLite's own
            // locking.
            s = Regex.Replace(s, @"(?:\bWITH\s*)?\(\s*(?:NOLOCK|READUNCOMMITTED|ROWLOCK|UPDLOCK|HOLDLOCK|READPAST)(?:\s*,\s*\w+)*\s*\)", " ", I);
            s = Regex.Replace(s, @"(?:\[dbo\]|\bdbo)\s*\.", "", I);
            s = Regex.Replace(s, @"\bISNULL\s*\(", "IFNULL(", I);
            s = Regex.Replace(s, @"\bLEN\s*\(", "LENGTH(", I);
            // SQLite's datetime() keeps whole seconds, where SQL Server's GETDATE has
            // milliseconds.
            s = Regex.Replace(s, @"\bGETDATE\s*\(\s*\)", "datetime('now','localtime')", I);
            // '+' next to a string literal joins strings
            s = Regex.Replace(s, "(\u0001\\d+\u0002)\\s*\\+", "$1 ||");
            s = Regex.Replace(s, "\\+\\s*(\u0001\\d+\u0002)", "|| $1");
            var top = Regex.Match(s, @"^(\s*SELECT\s+(?:DISTINCT\s+)?)TOP\s*\(?\s*(\d+|@\w+)\s*\)?", I);
            if (top.Success) s = top.Groups[1].Value + s.Substring(top.Length) + " LIMIT " + top.Groups[2].Value;
            s = Aliases(s);
            bitColumns = new HashSet<string>(Regex.Matches(s, @"\bCAST\s*\([^()]*\bAS\s+BIT\s*\)\s*(?:AS\s+)?\[?(\w+)", I)
                .Cast<Match>().Select(m => m.Groups[1].Value), StringComparer.OrdinalIgnoreCase);
            return Restore(s, literals, true);
        }

        // "alias = expr" in each select list becomes "expr AS alias".
        static string Aliases(string s)
        {
            foreach (Match select in Regex.Matches(s, @"\bSELECT\b", I).Cast<Match>().Reverse())
            {
                int start = select.Index + select.Length, end = start, depth = 0;
                for (; end < s.Length; end++)
                {
                    char c = s[end];
                    if (c == '(') depth++;
                    else if (c == ')' && depth-- == 0) break;
                    else if (depth == 0 && !char.IsLetterOrDigit(s[end - 1]) && ListEnd.IsMatch(s, end)) break;
                }
                var items = SplitTop(s.Substring(start, end - start)).Select(item => AliasItem.Replace(item, "$1$3 AS $2$4"));
                s = s.Substring(0, start) + string.Join(",", items) + s.Substring(end);
            }
            return s;
        }

        static List<string> SplitTop(string list)
        {
            var items = new List<string>();
            int depth = 0, from = 0;
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i] == '(') depth++;
                else if (list[i] == ')') depth--;
                else if (list[i] == ',' && depth == 0) { items.Add(list.Substring(from, i - from)); from = i + 1; }
            }
            items.Add(list.Substring(from));
            return items;
        }
    }
}
