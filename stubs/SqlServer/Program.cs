// Stand-in for Microsoft SQL Server. Listens on 127.0.0.1 and speaks TDS 7.4 to System.Data.SqlClient: prelogin
// (answers that encryption is not supported), login7 (any user), SQL batches, RPC sp_executesql with typed parameters and
// RPC of stored procedures by name. Each statement runs on SQLite (Mono.Data.Sqlite) in a database file that survives
// restarts, after Sql.cs rewrites the T-SQL the project sends. Accepted without effect, since SQLite can't hold them:
// ALTER TABLE ... ALTER COLUMN, ALTER TABLE ... ADD DEFAULT ... FOR / ADD CONSTRAINT, CREATE TRIGGER / FUNCTION,
// DROP TRIGGER, SET options (ANSI_NULLS, QUOTED_IDENTIFIER, NOCOUNT ...), USE, PRINT. No transaction manager requests.
//   mono SqlServer.exe --port 1433 --db FILE     serve (prints "listening" once bound)
//   mono SqlServer.exe --script FILE --port 1433 run FILE through SqlClient in batches split on GO lines, like sqlcmd
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServerStub
{
    /// <summary>
    /// Runs either the server or the script client: Main reads its --port, --db and --script pairs,
    /// and with --script sends the file through SqlClient. Otherwise it creates the database file,
    /// binds a loopback listener and gives each accepted connection its own Session thread. A
    /// Session reads TDS messages, answers prelogin and login itself, and hands SQL batches and
    /// RPCs to its own Eng, turning each Res that Eng emits into COLMETADATA, ROW and DONE tokens.
    /// Unlike SQL Server, every request of every connection runs under the one Eng.Gate lock, so no
    /// two requests ever run at the same time.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            string db = null, script = null; int port = 1433;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--db") db = args[i + 1];
                else if (args[i] == "--script") script = args[i + 1];
            }
            if (script != null) return Script(script, port);
            if (db == null) { Console.Error.WriteLine("usage: SqlServer.exe --port N --db FILE | --script FILE --port N"); return 2; }
            new Eng(db).Close(); // creates the file
            var l = new TcpListener(IPAddress.Loopback, port);
            l.Start();
            Console.WriteLine("listening");
            Console.Out.Flush();
            while (true)
            {
                var c = l.AcceptTcpClient();
                new Thread(() => new Session(c, db).Run()) { IsBackground = true }.Start();
            }
        }

        static int Script(string file, int port)
        {
            try
            {
                using (var c = new SqlConnection("Data Source=127.0.0.1," + port + ";Initial Catalog=ACS;User ID=sa;Password=sa;Encrypt=false"))
                {
                    c.Open();
                    foreach (var part in Regex.Split(File.ReadAllText(file), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                    {
                        if (part.Trim() == "") continue;
                        using (var cmd = new SqlCommand(part, c)) { cmd.CommandTimeout = 0; cmd.ExecuteNonQuery(); }
                    }
                }
                return 0;
            }
            catch (Exception e) { Console.Error.WriteLine(e.Message); return 1; }
        }
    }

    class Session
    {
        readonly TcpClient client; readonly Stream s; readonly string path;
        Eng eng;
        MemoryStream ms; BinaryWriter w;
        static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 }; // Chinese_PRC_CI_AS
        static readonly DateTime Base = new DateTime(1900, 1, 1);

        public Session(TcpClient c, string db) { client = c; s = c.GetStream(); path = db; }

        public void Run()
        {
            try
            {
                byte type, status;
                byte[] m;
                while ((m = Read(out type, out status)) != null)
                    lock (Eng.Gate) Handle(type, status, m);
            }
            catch (Exception e) { if (!(e is IOException)) Console.Error.WriteLine(e); }
            finally { if (eng != null) eng.Close(); client.Close(); }
        }

        byte[] Exact(int n)
        {
            var b = new byte[n]; int o = 0;
            while (o < n) { int k = s.Read(b, o, n - o); if (k <= 0) return null; o += k; }
            return b;
        }

        byte[] Read(out byte type, out byte status)
        {
            type = status = 0; var m = new MemoryStream(); bool first = true;
            while (true)
            {
                var h = Exact(8); if (h == null) return null;
                if (first) { type = h[0]; status = h[1]; first = false; }
                var d = Exact(((h[2] << 8) | h[3]) - 8); if (d == null) return null;
                m.Write(d, 0, d.Length);
                if ((h[1] & 1) != 0) return m.ToArray();
            }
        }

        void Begin() { ms = new MemoryStream(); w = new BinaryWriter(ms); }

        void Send()
        {
            var d = ms.ToArray(); int off = 0; byte id = 1;
            do
            {
                int n = Math.Min(4088, d.Length - off);
                var h = new byte[] { 4, (byte)(off + n >= d.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0x33, id++, 0 };
                s.Write(h, 0, 8); s.Write(d, off, n); off += n;
            } while (off < d.Length);
            s.Flush();
        }

        void BV(string v) { w.Write((byte)v.Length); w.Write(Encoding.Unicode.GetBytes(v)); }

        void Env(byte type, string nv, string ov)
        {
            w.Write((byte)0xE3); w.Write((ushort)(3 + 2 * (nv.Length + ov.Length))); w.Write(type); BV(nv); BV(ov);
        }

        void Done(byte tok, ushort st, ushort cmd, long n) { w.Write(tok); w.Write(st); w.Write(cmd); w.Write(n); }

        void Error(string msg)
        {
            if (msg.Length > 2000) msg = msg.Substring(0, 2000);
            const string srv = "SQLSTUB";
            w.Write((byte)0xAA); w.Write((ushort)(4 + 1 + 1 + 2 + 2 * msg.Length + 1 + 2 * srv.Length + 1 + 4));
            // Every error goes out as number 50000, state 1 and severity 16, so
            // SqlException.Number is always 50000 here, while SQL Server reports a distinct number
            // for each kind of error.
            w.Write(50000); w.Write((byte)1); w.Write((byte)16);
            w.Write((ushort)msg.Length); w.Write(Encoding.Unicode.GetBytes(msg)); BV(srv); BV(""); w.Write(1);
        }

        static string Msg(Exception e)
        {
            return e is SqlErr ? e.Message : Regex.Replace(e.Message.Replace("SQLite error", ""), @"\s+", " ").Trim();
        }

        void Handle(byte type, byte status, byte[] m)
        {
            Begin();
            if (type == 0x12) // PRELOGIN: version, encryption not supported, instance, MARS off
            {
                w.Write(new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF, 15, 0, 7, 0xD0, 0, 0, 2, 0, 0 });
                Send(); return;
            }
            if (type == 0x10) { Login(m); Send(); return; }
            if (type == 0x06) { Done(0xFD, 0x20, 0, 0); Send(); return; } // attention
            if (eng == null) throw new IOException("not logged in");
            if ((status & 0x08) != 0) eng.DropTemps(); // connection reset by the pool
            var r = new BinaryReader(new MemoryStream(m), Encoding.Unicode);
            if (m.Length >= 4) { int hl = BitConverter.ToInt32(m, 0); if (hl >= 4 && hl <= m.Length) r.BaseStream.Position = hl; }
            if (type == 0x01)
            {
                string sql = Encoding.Unicode.GetString(m, (int)r.BaseStream.Position, m.Length - (int)r.BaseStream.Position);
                eng.Emit = x => Result(x, 0xFD);
                try { eng.Batch(sql, new Dictionary<string, object>()); Done(0xFD, 0, 0, 0); }
                catch (Exception e) { Log(e, sql); Error(Msg(e)); Done(0xFD, 2, 0, 0); }
            }
            else if (type == 0x03) Rpc(r);
            else { Error("Request type " + type + " is not supported."); Done(0xFD, 2, 0, 0); }
            Send();
        }

        static void Log(Exception e, string sql) { Console.Error.WriteLine("error: " + e.Message + (e is SqlErr || e is Mono.Data.Sqlite.SqliteException ? "" : "\n" + e.StackTrace) + "\n  in: " + sql); }

        void Login(byte[] m)
        {
            int off = BitConverter.ToUInt16(m, 68), len = BitConverter.ToUInt16(m, 70);
            string db = len > 0 ? Encoding.Unicode.GetString(m, off, len * 2) : "master";
            eng = new Eng(path);
            Env(1, db, "master");
            w.Write((byte)0xE3); w.Write((ushort)8); w.Write((byte)7); w.Write((byte)5); w.Write(Collation); w.Write((byte)0);
            Env(2, "us_english", "");
            // The packet size is fixed at 4096 whatever size the login asked for, and Send splits
            // replies to match (4088 data bytes plus the 8-byte header), unlike SQL Server, which
            // takes the size the client requests.
            Env(4, "4096", "4096");
            const string prog = "SQL Server stand-in";
            w.Write((byte)0xAD); w.Write((ushort)(1 + 4 + 1 + 2 * prog.Length + 4));
            w.Write((byte)1); w.Write(new byte[] { 0x74, 0, 0, 4 }); BV(prog); w.Write(new byte[] { 15, 0, 7, 0xD0 });
            Done(0xFD, 0, 0, 0);
        }

        void Rpc(BinaryReader r)
        {
            string name = null; string sql = null;
            try
            {
                int nl = r.ReadUInt16();
                if (nl == 0xFFFF) { int id = r.ReadUInt16(); name = id == 10 ? "sp_executesql" : "#" + id; }
                else name = new string(r.ReadChars(nl));
                r.ReadUInt16(); // option flags
                var args = new List<KeyValuePair<string, object>>();
                while (r.BaseStream.Position < r.BaseStream.Length)
                {
                    int b = r.ReadByte(); if (b == 0x80 || b == 0xFF) break;
                    string pn = new string(r.ReadChars(b)); r.ReadByte();
                    // The status byte after each parameter name is skipped, so OUTPUT parameters
                    // are read as plain inputs. The reply carries only the return status (0x79)
                    // and no RETURNVALUE tokens, so no value for an OUTPUT parameter ever comes
                    // back, as SQL Server would send.
                    args.Add(new KeyValuePair<string, object>(pn == "" ? null : pn, Val(r)));
                }
                name = name.Split('.')[name.Split('.').Length - 1].Trim('[', ']');
                eng.Emit = x => Result(x, 0xFF);
                int ret;
                if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    sql = (string)args[0].Value;
                    var vars = new Dictionary<string, object>();
                    for (int i = 2; i < args.Count; i++) vars[args[i].Key.ToLowerInvariant()] = args[i].Value;
                    ret = eng.Batch(sql, vars) ?? 0;
                }
                else ret = eng.Call(name, args);
                w.Write((byte)0x79); w.Write(ret);
                Done(0xFE, 0, 0xE0, 0);
            }
            catch (Exception e) { Log(e, sql ?? name); Error(Msg(e)); Done(0xFE, 2, 0xE0, 0); }
        }

        // one RPC parameter value: TYPE_INFO then the value
        static object Val(BinaryReader r)
        {
            byte t = r.ReadByte(); byte[] b; int n;
            switch (t)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                    r.ReadByte(); n = r.ReadByte(); if (n == 0) return null; b = r.ReadBytes(n);
                    switch (t)
                    {
                        case 0x26: return n == 1 ? b[0] : n == 2 ? BitConverter.ToInt16(b, 0) : n == 4 ? BitConverter.ToInt32(b, 0) : (object)BitConverter.ToInt64(b, 0);
                        case 0x68: return b[0] != 0;
                        case 0x6D: return n == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                        case 0x6E: return n == 4 ? BitConverter.ToInt32(b, 0) / 10000m : (((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4)) / 10000m;
                        case 0x6F:
                            return n == 4 ? Base.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2))
                                : Base.AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) * 10 / 3.0));
                        default: return new Guid(b);
                    }
                case 0x6A: case 0x6C:
                    {
                        r.ReadByte(); r.ReadByte(); byte sc = r.ReadByte(); n = r.ReadByte(); if (n == 0) return null;
                        bool neg = r.ReadByte() == 0; b = r.ReadBytes(n - 1); var x = new byte[12]; Array.Copy(b, x, Math.Min(12, b.Length));
                        return new decimal(BitConverter.ToInt32(x, 0), BitConverter.ToInt32(x, 4), BitConverter.ToInt32(x, 8), neg, sc);
                    }
                case 0x28: n = r.ReadByte(); if (n == 0) return null; return Date3(r.ReadBytes(3), 0);
                case 0x2A: // datetime2
                    {
                        byte sc = r.ReadByte(); n = r.ReadByte(); if (n == 0) return null; b = r.ReadBytes(n);
                        int tl = sc <= 2 ? 3 : sc <= 4 ? 4 : 5; long ti = 0;
                        for (int i = tl - 1; i >= 0; i--) ti = (ti << 8) | b[i];
                        for (int i = sc; i < 7; i++) ti *= 10;
                        return Date3(b, tl).AddTicks(ti);
                    }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                    {
                        int max = r.ReadUInt16(); Encoding enc = null;
                        if (t != 0xA5 && t != 0xAD) { var col = r.ReadBytes(5); enc = t == 0xE7 || t == 0xEF ? Encoding.Unicode : CodePage(col); }
                        if (max == 0xFFFF)
                        {
                            ulong total = r.ReadUInt64(); if (total == ulong.MaxValue) return null;
                            var m = new MemoryStream(); int k;
                            while ((k = r.ReadInt32()) != 0) m.Write(r.ReadBytes(k), 0, k);
                            b = m.ToArray();
                        }
                        else { n = r.ReadUInt16(); if (n == 0xFFFF) return null; b = r.ReadBytes(n); }
                        return enc == null ? (object)b : enc.GetString(b);
                    }
            }
            // Types not listed above, such as time, datetimeoffset, xml or table-valued
            // parameters, are refused here, though SQL Server accepts them.
            throw new SqlErr("Parameter type 0x" + t.ToString("X2") + " is not supported.");
        }

        static DateTime Date3(byte[] b, int o) { return new DateTime(1, 1, 1).AddDays(b[o] | (b[o + 1] << 8) | (b[o + 2] << 16)); }

        static Encoding CodePage(byte[] col)
        {
            try { return Encoding.GetEncoding(new CultureInfo(col[0] | (col[1] << 8) | ((col[2] & 0x0F) << 16)).TextInfo.ANSICodePage); }
            catch (Exception) { return Encoding.UTF8; }
        }

        // ---------- results: COLMETADATA, ROW..., DONE ----------
        static char Kind(object v)
        {
            if (v is int || v is short || v is byte || v is sbyte || v is ushort) return 'I';
            if (v is long || v is uint) { long l = Convert.ToInt64(v); return l >= int.MinValue && l <= int.MaxValue ? 'I' : 'L'; }
            if (v is bool) return 'B';
            if (v is double || v is float || v is decimal) return 'F';
            if (v is DateTime) return 'D';
            if (v is byte[]) return 'X';
            return 'S';
        }

        static char DeclKind(string d)
        {
            if (d.Contains("BIGINT")) return 'L';
            if (d.Contains("INT")) return 'I';
            if (d == "BIT") return 'B';
            if (d.Contains("DATE") || d.Contains("TIME")) return 'D';
            if (d.Contains("CHAR") || d.Contains("TEXT")) return 'S';
            if (d.Contains("REAL") || d.Contains("FLOA") || d.Contains("DOUB") || d.Contains("DEC") || d.Contains("NUM") || d.Contains("MONEY")) return 'F';
            if (d.Contains("BLOB") || d.Contains("BINARY") || d.Contains("IMAGE")) return 'X';
            return 'S';
        }

        static string Str(object v)
        {
            if (v is DateTime) return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            if (v is bool) return (bool)v ? "1" : "0";
            if (v is byte[]) return BitConverter.ToString((byte[])v).Replace("-", "");
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        void Result(Res x, byte tok)
        {
            if (x.Names == null)
            {
                if (x.Count >= 0) Done(tok, 0x11, x.Cmd, x.Count); else Done(tok, 0x01, 0, 0);
                return;
            }
            int nc = x.Names.Length; var k = new char[nc]; var big = new bool[nc];
            // Each column's wire type comes from the .NET types of its non-null values (mixed
            // integer sizes widen to L, mixed numbers to F, anything else to S). The declared type
            // is used only when every value is null. SQL Server instead reports the column's
            // declared type.
            for (int c = 0; c < nc; c++)
            {
                char kc = '\0';
                foreach (var row in x.Rows)
                {
                    var v = row[c]; if (v == null || v is DBNull) continue;
                    char vk = Kind(v);
                    if (kc == '\0' || kc == vk) kc = vk;
                    else if ((kc == 'I' || kc == 'L') && (vk == 'I' || vk == 'L')) kc = 'L';
                    else if ("ILF".IndexOf(kc) >= 0 && "ILF".IndexOf(vk) >= 0) kc = 'F';
                    else kc = 'S';
                }
                if (kc == '\0') kc = DeclKind(x.Decl[c]);
                if (kc == 'I' && x.Decl[c].Contains("BIGINT")) kc = 'L';
                k[c] = kc;
                foreach (var row in x.Rows)
                {
                    var v = row[c]; if (v == null || v is DBNull) continue;
                    if (kc == 'S') row[c] = v = Str(v);
                    if ((kc == 'S' && ((string)v).Length > 4000) || (kc == 'X' && ((byte[])v).Length > 8000)) big[c] = true;
                }
            }
            w.Write((byte)0x81); w.Write((ushort)nc);
            for (int c = 0; c < nc; c++)
            {
                w.Write(0); w.Write((ushort)0x0009); // user type; nullable, updatable unknown
                switch (k[c])
                {
                    case 'I': w.Write((byte)0x26); w.Write((byte)4); break;
                    case 'L': w.Write((byte)0x26); w.Write((byte)8); break;
                    // Decimal and money values travel as 8-byte float, so the client reads double
                    // where SQL Server would send decimal or money.
                    case 'F': w.Write((byte)0x6D); w.Write((byte)8); break;
                    case 'B': w.Write((byte)0x68); w.Write((byte)1); break;
                    // Every date or time value goes out as datetime, rounded to 1/300 second,
                    // including values SQL Server would send as date or datetime2.
                    case 'D': w.Write((byte)0x6F); w.Write((byte)8); break;
                    case 'X': w.Write((byte)0xA5); w.Write((ushort)(big[c] ? 0xFFFF : 8000)); break;
                    default: w.Write((byte)0xE7); w.Write((ushort)(big[c] ? 0xFFFF : 8000)); w.Write(Collation); break;
                }
                BV(x.Names[c].Contains("(") || x.Names[c].Length > 128 ? "" : x.Names[c]); // unnamed expression
            }
            foreach (var row in x.Rows)
            {
                w.Write((byte)0xD1);
                for (int c = 0; c < nc; c++)
                {
                    var v = row[c]; bool nul = v == null || v is DBNull;
                    switch (k[c])
                    {
                        case 'I': if (nul) w.Write((byte)0); else { w.Write((byte)4); w.Write(Convert.ToInt32(v)); } break;
                        case 'L': if (nul) w.Write((byte)0); else { w.Write((byte)8); w.Write(Convert.ToInt64(v)); } break;
                        case 'F': if (nul) w.Write((byte)0); else { w.Write((byte)8); w.Write(Convert.ToDouble(v)); } break;
                        case 'B': if (nul) w.Write((byte)0); else { w.Write((byte)1); w.Write((byte)(Convert.ToBoolean(v) ? 1 : 0)); } break;
                        case 'D':
                            if (nul) { w.Write((byte)0); break; }
                            var d = (DateTime)v; int days = (d.Date - Base).Days; long t3 = (long)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3);
                            if (t3 >= 25920000) { days++; t3 = 0; }
                            w.Write((byte)8); w.Write(days); w.Write((uint)t3); break;
                        default:
                            byte[] b = nul ? null : v is byte[] ? (byte[])v : Encoding.Unicode.GetBytes((string)v);
                            if (big[c])
                            {
                                if (b == null) { w.Write(ulong.MaxValue); break; }
                                w.Write((ulong)b.Length); if (b.Length > 0) { w.Write(b.Length); w.Write(b); } w.Write(0);
                            }
                            else if (b == null) w.Write((ushort)0xFFFF);
                            else { w.Write((ushort)b.Length); w.Write(b); }
                            break;
                    }
                }
            }
            Done(tok, 0x11, 0xC1, x.Rows.Count);
        }
    }
}
