// Part of the SQL Server stand-in: reads and writes SQL Server's TDS 7.4 tokens and values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    sealed class TdsReader
    {
        readonly byte[] b;
        int pos;

        public TdsReader(byte[] bytes, int position) { b = bytes; pos = position; }

        public bool More => pos < b.Length;
        public int U8() => b[pos++];
        public int U16() { pos += 2; return b[pos - 2] | b[pos - 1] << 8; }
        public int I32() { pos += 4; return BitConverter.ToInt32(b, pos - 4); }
        public long I64() { pos += 8; return BitConverter.ToInt64(b, pos - 8); }
        public string Text(int chars) => Encoding.Unicode.GetString(Take(chars * 2));

        public byte[] Take(int n)
        {
            var r = new byte[n];
            Buffer.BlockCopy(b, pos, r, 0, n);
            pos += n;
            return r;
        }

        static long Little(byte[] d, int from, int count)
        {
            long v = 0;
            for (int i = count - 1; i >= 0; i--) v = v << 8 | d[from + i];
            return v;
        }

        // One RPC parameter: TYPE_INFO then the value, as a .NET value (DBNull for NULL).
        public object Value()
        {
            int type = U8();
            switch (type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6C: case 0x6A: case 0x6F: case 0x24:
                {
                    U8(); // maximum length
                    int scale = 0;
                    if (type == 0x6C || type == 0x6A) { U8(); scale = U8(); }
                    int len = U8();
                    if (len == 0) return DBNull.Value;
                    var d = Take(len);
                    switch (type)
                    {
                        case 0x26: return len == 8 ? BitConverter.ToInt64(d, 0) : len == 4 ? BitConverter.ToInt32(d, 0) : len == 2 ? BitConverter.ToInt16(d, 0) : (long)d[0];
                        case 0x68: return d[0] != 0;
                        case 0x6D: return len == 4 ? BitConverter.ToSingle(d, 0) : BitConverter.ToDouble(d, 0);
                        case 0x24: return new Guid(d);
                        case 0x6F:
                            return len == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(d, 0)).AddMinutes(BitConverter.ToUInt16(d, 2))
                                : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(d, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(d, 4) / 0.3));
                        default:
                            var m = new byte[16];
                            Buffer.BlockCopy(d, 1, m, 0, len - 1);
                            return new decimal(BitConverter.ToInt32(m, 0), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), d[0] == 0, (byte)scale);
                    }
                }
                case 0x2A: case 0x28: // datetime2, date: time in 10^-scale s, then days since 0001-01-01 (3 bytes)
                {
                    int scale = type == 0x2A ? U8() : 0, len = U8();
                    if (len == 0) return DBNull.Value;
                    var d = Take(len);
                    long ticks = Little(d, 0, len - 3);
                    for (int i = scale; i < 7; i++) ticks *= 10;
                    return new DateTime(1, 1, 1).AddDays(Little(d, len - 3, 3)).AddTicks(ticks);
                }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                {
                    int max = U16();
                    if (type != 0xA5 && type != 0xAD) Take(5); // collation
                    byte[] data;
                    if (max == 0xFFFF) // PLP: total length, chunks, zero terminator
                    {
                        if (I64() == -1) return DBNull.Value;
                        var ms = new MemoryStream();
                        for (int n = I32(); n != 0; n = I32()) ms.Write(Take(n), 0, n);
                        data = ms.ToArray();
                    }
                    else
                    {
                        int n = U16();
                        if (n == 0xFFFF) return DBNull.Value;
                        data = Take(n);
                    }
                    return Decode(type, data);
                }
                case 0x63: case 0x23: case 0x22: // ntext, text, image (long statements arrive as ntext)
                {
                    I32();
                    if (type != 0x22) Take(5);
                    int n = I32();
                    return n == -1 ? (object)DBNull.Value : Decode(type, Take(n));
                }
                // SQL Server also accepts money, time and datetimeoffset parameters; here any type
                // not listed throws.
                default: throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported.");
            }
        }

        static object Decode(int type, byte[] data)
        {
            if (type == 0xE7 || type == 0xEF || type == 0x63) return Encoding.Unicode.GetString(data);
            if (type == 0xA7 || type == 0xAF || type == 0x23) return Encoding.GetEncoding(1252).GetString(data);
            return data;
        }
    }

    // A result column: TDS type (INTN, BITN, FLTN, NUMERICN, DATETIMN, NVARCHAR, VARBINARY) chosen from SQLite's values.
    sealed class Column
    {
        public string Name;
        public int Type = 0xE7, Size = 8000, Scale;

        public static Column Describe(string name, string declared, Type fieldType, List<object[]> rows, int i, bool bit)
        {
            var values = rows.Select(r => r[i]).Where(v => !(v is DBNull)).ToList();
            var types = values.Select(v => v.GetType()).Distinct().ToList();
            // Mixed numbers become float and any other mix becomes nvarchar, where SQL Server
            // reports the declared column type.
            Type t = types.Count == 1 ? types[0] : types.Count == 0 ? fieldType
                : types.All(x => x == typeof(long) || x == typeof(int) || x == typeof(double) || x == typeof(decimal)) ? typeof(double) : typeof(string);
            var c = new Column { Name = name };
            if (bit || t == typeof(bool)) { c.Type = 0x68; c.Size = 1; }
            else if (t == typeof(byte) || t == typeof(short) || t == typeof(int) || t == typeof(long))
            {
                c.Type = 0x26;
                c.Size = t == typeof(byte) ? 1 : t == typeof(short) ? 2
                    : declared.ToUpperInvariant().Contains("BIGINT") || values.Any(v => v is long l && (l < int.MinValue || l > int.MaxValue)) ? 8 : 4;
            }
            else if (t == typeof(decimal))
            {
                var m = Regex.Match(declared, @",\s*(\d+)\s*\)");
                c.Type = 0x6C; c.Size = 17;
                c.Scale = m.Success ? int.Parse(m.Groups[1].Value) : values.OfType<decimal>().Select(d => decimal.GetBits(d)[3] >> 16 & 0xFF).DefaultIfEmpty(0).Max();
            }
            else if (t == typeof(double) || t == typeof(float)) { c.Type = 0x6D; c.Size = 8; }
            else if (t == typeof(DateTime)) { c.Type = 0x6F; c.Size = 8; }
            else if (t == typeof(byte[])) { c.Type = 0xA5; c.Size = values.Any(v => ((byte[])v).Length > 8000) ? 0xFFFF : 8000; }
            else if (values.Any(v => Convert.ToString(v, CultureInfo.InvariantCulture).Length > 4000)) c.Size = 0xFFFF;
            return c;
        }
    }

    // Builds a reply's token stream (little-endian).
    sealed class TdsWriter
    {
        /// <summary>
        /// Every string column reports this one collation, whatever the column was declared with.
        /// </summary>
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // LCID 1033, SQL_Latin1_General_CP1_CI_AS
        readonly MemoryStream ms = new MemoryStream();

        public byte[] ToArray() => ms.ToArray();
        public void U8(int v) => ms.WriteByte((byte)v);
        public void U16(int v) { U8(v); U8(v >> 8); }
        public void I32(int v) => Bytes(BitConverter.GetBytes(v));
        public void I64(long v) => Bytes(BitConverter.GetBytes(v));
        public void Bytes(byte[] b) => ms.Write(b, 0, b.Length);
        public void BStr(string s) { U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        // A B_VARCHAR / B_VARBYTE value as ENVCHANGE carries it.
        public static byte[] Var(string s) => new[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s)).ToArray();
        public static byte[] Var(byte[] b) => new[] { (byte)b.Length }.Concat(b).ToArray();

        public void EnvChange(int type, byte[] newValue, byte[] oldValue)
        {
            U8(0xE3); U16(1 + newValue.Length + oldValue.Length); U8(type); Bytes(newValue); Bytes(oldValue);
        }

        public void Done(int token, int status, int command, long count)
        {
            U8(token); U16(status); U16(command); I64(count);
        }

        public void Error(int number, string message)
        {
            var body = new TdsWriter();
            // Every error goes out with state 1 and class 14, though SQL Server raises 547 at
            // class 16.
            body.I32(number); body.U8(1); body.U8(14);
            body.U16(message.Length); body.Bytes(Encoding.Unicode.GetBytes(message));
            body.BStr("127.0.0.1"); body.BStr(""); body.I32(1);
            var b = body.ToArray();
            U8(0xAA); U16(b.Length); Bytes(b);
        }

        public void LoginAck()
        {
            var body = new TdsWriter();
            body.U8(1); body.Bytes(new byte[] { 0x74, 0, 0, 4 }); body.BStr("Microsoft SQL Server"); body.Bytes(new byte[] { 16, 0, 0x03, 0xE8 });
            var b = body.ToArray();
            U8(0xAD); U16(b.Length); Bytes(b);
        }

        public void Columns(IList<Column> cols)
        {
            U8(0x81); U16(cols.Count);
            foreach (var c in cols)
            {
                I32(0); U16(0x0001); U8(c.Type); // user type, flags (nullable)
                if (c.Type == 0xE7 || c.Type == 0xA5) U16(c.Size); else U8(c.Size);
                // Decimal columns always report precision 38 rather than their declared precision.
                if (c.Type == 0x6C) { U8(38); U8(c.Scale); }
                if (c.Type == 0xE7) Bytes(Collation);
                BStr(c.Name);
            }
        }

        public void Row(IList<Column> cols, object[] values)
        {
            U8(0xD1);
            for (int i = 0; i < cols.Count; i++) Value(cols[i], values[i]);
        }

        void Value(Column c, object v)
        {
            bool isNull = v is DBNull;
            if (c.Type == 0xE7 || c.Type == 0xA5)
            {
                var b = isNull ? null : c.Type == 0xA5 ? (byte[])v : Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                if (c.Size != 0xFFFF) { U16(b == null ? 0xFFFF : b.Length); if (b != null) Bytes(b); }
                else if (b == null) I64(-1);
                else { I64(b.Length); if (b.Length > 0) { I32(b.Length); Bytes(b); } I32(0); }
                return;
            }
            if (isNull) { U8(0); return; }
            U8(c.Size);
            switch (c.Type)
            {
                case 0x68: U8(Convert.ToBoolean(v) ? 1 : 0); break;
                case 0x26: ms.Write(BitConverter.GetBytes(Convert.ToInt64(v)), 0, c.Size); break;
                case 0x6D: Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); break;
                case 0x6C:
                    decimal d = Math.Round(Convert.ToDecimal(v), c.Scale), m = Math.Abs(d);
                    for (int k = 0; k < c.Scale; k++) m *= 10;
                    var bits = decimal.GetBits(decimal.Truncate(m));
                    U8(d < 0 ? 0 : 1); I32(bits[0]); I32(bits[1]); I32(bits[2]); I32(0);
                    break;
                case 0x6F: // days since 1900-01-01, then 1/300 s
                    var t = (DateTime)v;
                    int days = (int)(t.Date - new DateTime(1900, 1, 1)).TotalDays;
                    long ticks = (long)Math.Round(t.TimeOfDay.TotalMilliseconds * 0.3);
                    if (ticks >= 25920000) { days++; ticks = 0; }
                    I32(days); I32((int)ticks);
                    break;
            }
        }
    }
}
