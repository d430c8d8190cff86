// Part of the Microsoft SQL Server stand-in (see Program.cs): reads T-SQL, rewrites it for SQLite and runs it
// through Mono.Data.Sqlite, keeping the stored procedures in the table __procs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;

namespace SqlServerStub
{
    class SqlErr : Exception { public SqlErr(string m) : base(m) { } }

    // K: w word, q [quoted] name, t #temp, s 'string', n number, v @variable, o operator, r raw SQLite text, g (group)
    class N
    {
        public char K; public string T, R; public bool Sp = true; public List<N> Kids;
        public N(char k, string t) { K = k; T = R = t; }
    }

    class St { public List<N> T, Cond; public St Body, Else; public List<St> Block; }

    class Res { public string[] Names, Decl; public List<object[]> Rows; public long Count = -1; public byte Cmd; }

    class Eng
    {
        public static readonly object Gate = new object();
        public Action<Res> Emit;
        readonly SqliteConnection db;
        Dictionary<string, object> V = new Dictionary<string, object>();
        List<SqliteParameter> P = new List<SqliteParameter>();
        int depth;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly HashSet<string> Starts = Set("SELECT INSERT UPDATE DELETE DROP CREATE ALTER IF ELSE SET DECLARE EXEC EXECUTE RETURN BEGIN END PRINT USE");
        static readonly HashSet<string> JoinW = Set("JOIN INNER LEFT RIGHT FULL CROSS");
        static readonly HashSet<string> FromEnd = Set("WHERE GROUP ORDER HAVING UNION EXCEPT INTERSECT LIMIT");
        static HashSet<string> Set(string s) { return new HashSet<string>(s.Split(' '), StringComparer.OrdinalIgnoreCase); }

        public Eng(string path)
        {
            db = new SqliteConnection("Data Source=" + path + ";Version=3");
            db.Open();
            Sql("CREATE TABLE IF NOT EXISTS __procs(name TEXT PRIMARY KEY COLLATE NOCASE, params TEXT, body TEXT)");
            // the catalog views the project asks about; procedures get ids from 1000000 up
            Sql("CREATE TEMP VIEW sysobjects AS SELECT rowid AS id, name COLLATE NOCASE AS name, CASE type WHEN 'table' THEN 'U' WHEN 'view' THEN 'V' WHEN 'trigger' THEN 'TR' ELSE 'K' END AS xtype FROM main.sqlite_master UNION ALL SELECT 1000000 + rowid, name, 'P' FROM main.__procs");
            // These catalog views hold only id, name and xtype, or id and name, far fewer columns
            // than SQL Server's. They are TEMP views, made again for every connection's Eng.
            Sql("CREATE TEMP VIEW syscolumns AS SELECT m.rowid AS id, p.name COLLATE NOCASE AS name FROM main.sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type IN ('table','view')");
        }

        public void Close() { db.Close(); }

        public void DropTemps()
        {
            var names = new List<string>();
            using (var c = Cmd("SELECT name FROM sqlite_temp_master WHERE type='table'")) using (var r = c.ExecuteReader()) while (r.Read()) names.Add(r.GetString(0));
            foreach (var n in names) Sql("DROP TABLE temp.\"" + n.Replace("\"", "\"\"") + "\"");
        }

        // ---------- lexing and statement splitting ----------
        static List<N> Lex(string s)
        {
            var root = new List<N>(); var stack = new Stack<List<N>>(); var cur = root; int i = 0; bool sp = false;
            Func<int, char> at = k => k < s.Length ? s[k] : '\0';
            Func<char, bool> idc = ch => char.IsLetterOrDigit(ch) || ch == '_' || ch == '$' || ch == '#' || ch == '@';
            while (i < s.Length)
            {
                char c = s[i]; int st = i; N n;
                if (char.IsWhiteSpace(c)) { sp = true; i++; continue; }
                if (c == '-' && at(i + 1) == '-') { while (i < s.Length && s[i] != '\n') i++; sp = true; continue; }
                if (c == '/' && at(i + 1) == '*') { int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? s.Length : e + 2; sp = true; continue; }
                if (c == '(') { n = new N('g', "(") { Sp = sp, Kids = new List<N>() }; sp = false; cur.Add(n); stack.Push(cur); cur = n.Kids; i++; continue; }
                if (c == ')') { if (stack.Count == 0) throw new SqlErr("Incorrect syntax near ')'."); cur = stack.Pop(); i++; sp = false; continue; }
                if (c == '\'' || ((c == 'N' || c == 'n') && at(i + 1) == '\''))
                {
                    if (c != '\'') i++;
                    var sb = new StringBuilder(); i++;
                    while (true)
                    {
                        if (i >= s.Length) throw new SqlErr("Unclosed quotation mark after the character string '" + sb + "'.");
                        if (s[i] == '\'') { if (at(i + 1) == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
                        sb.Append(s[i++]);
                    }
                    n = new N('s', sb.ToString());
                }
                else if (c == '[' || c == '"')
                {
                    int e = s.IndexOf(c == '[' ? ']' : '"', i + 1);
                    if (e < 0) throw new SqlErr("Unclosed quoted name.");
                    n = new N('q', s.Substring(i + 1, e - i - 1)); i = e + 1;
                }
                else if (char.IsLetter(c) || c == '_' || c == '#' || c == '@')
                {
                    i++; while (i < s.Length && idc(s[i])) i++;
                    n = new N(c == '#' ? 't' : c == '@' ? 'v' : 'w', s.Substring(st, i - st));
                }
                else if (char.IsDigit(c) || (c == '.' && char.IsDigit(at(i + 1))))
                {
                    while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.' || ((s[i] == 'e' || s[i] == 'E') && char.IsDigit(at(i + 1))))) i++;
                    n = new N('n', s.Substring(st, i - st));
                }
                else
                {
                    string two = s.Substring(i, Math.Min(2, s.Length - i));
                    i += Array.IndexOf(new[] { "<>", "!=", "<=", ">=", "!<", "!>", "||" }, two) >= 0 ? 2 : 1;
                    n = new N('o', s.Substring(st, i - st));
                }
                n.R = s.Substring(st, i - st); n.Sp = sp; sp = false; cur.Add(n);
            }
            if (stack.Count > 0) throw new SqlErr("Incorrect syntax: missing ')'.");
            return root;
        }

        static bool W(N n, string w) { return n != null && n.K == 'w' && string.Equals(n.T, w, StringComparison.OrdinalIgnoreCase); }
        static bool Op(N n, string o) { return n != null && n.K == 'o' && n.T == o; }
        static N At(List<N> l, int i) { return i >= 0 && i < l.Count ? l[i] : null; }
        static string U(List<N> l, int i) { var n = At(l, i); return n != null && n.K == 'w' ? n.T.ToUpperInvariant() : ""; }
        static N Raw(string s) { return new N('r', s); }
        static N G(List<N> kids) { return new N('g', "(") { Kids = kids }; }

        static List<St> ParseList(List<N> t, ref int i, bool block)
        {
            var l = new List<St>();
            while (i < t.Count)
            {
                if (Op(t[i], ";")) { i++; continue; }
                if (block && W(t[i], "END")) break;
                l.Add(ParseOne(t, ref i));
            }
            return l;
        }

        static St ParseOne(List<N> t, ref int i)
        {
            var s = new St();
            if (W(t[i], "IF"))
            {
                s.Cond = new List<N>(); i++;
                while (i < t.Count && !(t[i].K == 'w' && Starts.Contains(t[i].T))) s.Cond.Add(t[i++]);
                if (i >= t.Count) throw new SqlErr("Incorrect syntax near the end of IF.");
                s.Body = ParseOne(t, ref i);
                while (i < t.Count && Op(t[i], ";")) i++;
                if (i < t.Count && W(t[i], "ELSE")) { i++; s.Else = ParseOne(t, ref i); }
                return s;
            }
            if (W(t[i], "BEGIN"))
            {
                i++; s.Block = ParseList(t, ref i, true);
                if (i >= t.Count) throw new SqlErr("Incorrect syntax: BEGIN without END.");
                i++; return s;
            }
            s.T = new List<N> { t[i++] };
            if ((W(s.T[0], "CREATE") || W(s.T[0], "ALTER")) && i < t.Count && Set("PROC PROCEDURE TRIGGER VIEW FUNCTION").Contains(t[i].T))
            {
                while (i < t.Count) s.T.Add(t[i++]);
                return s;
            }
            int cs = 0; bool ins = false;
            while (i < t.Count)
            {
                N n = t[i], prev = s.T[s.T.Count - 1];
                if (Op(n, ";")) { i++; break; }
                if (W(n, "CASE")) cs++;
                else if (W(n, "END")) { if (cs == 0) break; cs--; }
                else if (W(n, "VALUES")) ins = true;
                else if (cs == 0 && n.K == 'w' && Starts.Contains(n.T))
                {
                    string k = n.T.ToUpperInvariant(), f = s.T[0].T.ToUpperInvariant();
                    bool cont = false;
                    if (k == "SELECT") { cont = W(prev, "UNION") || W(prev, "ALL") || W(prev, "EXCEPT") || W(prev, "INTERSECT") || ((f == "INSERT" || f == "WITH") && !ins); ins = true; }
                    else if (k == "SET") cont = f == "UPDATE";
                    else if (k == "ALTER") cont = W(At(t, i + 1), "COLUMN");
                    else if (k == "INSERT" || k == "UPDATE" || k == "DELETE") cont = W(prev, "ON") || W(prev, "FOR") || W(prev, "AFTER") || W(prev, "OF");
                    if (!cont) break;
                }
                s.T.Add(n); i++;
            }
            return s;
        }

        static List<List<N>> Split(List<N> l)
        {
            var r = new List<List<N>> { new List<N>() };
            foreach (var n in l) if (Op(n, ",")) r.Add(new List<N>()); else r[r.Count - 1].Add(n);
            return r;
        }

        // ---------- execution ----------
        public int? Batch(string sql, Dictionary<string, object> vars)
        {
            V = vars; P = new List<SqliteParameter>();
            var t = Lex(sql); int i = 0;
            var l = ParseList(t, ref i, false);
            return RunList(l);
        }

        int? RunList(List<St> l)
        {
            foreach (var s in l) { var r = Run(s); if (r != null) return r; }
            return null;
        }

        int? Run(St s)
        {
            if (s.Block != null) return RunList(s.Block);
            if (s.Cond != null)
            {
                var c = new List<N> { Raw("CASE WHEN") }; c.AddRange(s.Cond); c.Add(Raw("THEN 1 ELSE 0 END"));
                if (Convert.ToInt64(Scalar(c) ?? 0L) == 1) return Run(s.Body);
                return s.Else != null ? Run(s.Else) : null;
            }
            return Plain(s.T);
        }

        int? Plain(List<N> t)
        {
            string k0 = U(t, 0), k1 = U(t, 1);
            switch (k0)
            {
                case "SET":
                    if (At(t, 1) != null && t[1].K == 'v' && Op(At(t, 2), "=")) V[t[1].T.ToLowerInvariant()] = Scalar(t.Skip(3).ToList());
                    return null; // SET options: no effect
                case "USE": case "PRINT": return null;
                case "DECLARE":
                    foreach (var d in Split(t.Skip(1).ToList()))
                    {
                        if (d.Count == 0 || d[0].K != 'v') throw new SqlErr("Incorrect syntax near 'DECLARE'.");
                        int e = d.FindIndex(n => Op(n, "="));
                        V[d[0].T.ToLowerInvariant()] = e > 0 ? Scalar(d.Skip(e + 1).ToList()) : null;
                    }
                    return null;
                case "RETURN": return t.Count > 1 ? Convert.ToInt32(Scalar(t.Skip(1).ToList()) ?? 0, Inv) : 0;
                case "EXEC": case "EXECUTE": ExecStmt(t); return null;
                case "CREATE":
                case "ALTER":
                    if (k1 == "PROC" || k1 == "PROCEDURE") { CreateProc(t, k0 == "ALTER"); return null; }
                    if (k1 == "TRIGGER" || k1 == "FUNCTION") return null; // no effect on SQLite
                    if (k1 == "TABLE" && k0 == "ALTER") { AlterTable(Rw(t)); return null; }
                    if (k1 == "TABLE") { CreateTable(Rw(t)); return null; }
                    return Generic(t.Where(n => !W(n, "CLUSTERED") && !W(n, "NONCLUSTERED")).ToList(), "");
                case "DROP":
                    if (k1 == "PROC" || k1 == "PROCEDURE")
                    {
                        string nm = t.Last(n => n.K == 'w' || n.K == 'q').T;
                        if (Sql("DELETE FROM __procs WHERE name=@p0", nm) == 0) throw new SqlErr("Cannot drop the procedure '" + nm + "', because it does not exist.");
                        Emit(new Res()); return null;
                    }
                    if (k1 == "TRIGGER") return null;
                    break;
                case "SELECT":
                    int j = t.FindIndex(n => W(n, "INTO"));
                    if (j > 0 && j + 1 < t.Count) { SelectInto(t, j); return null; }
                    break;
            }
            return Generic(t, k0);
        }

        int? Generic(List<N> t, string kind)
        {
            string sql = Ser(Rw(t));
            if (kind == "SELECT" || kind == "WITH") { Query(sql); return null; }
            byte cmd = (byte)(kind == "INSERT" ? 0xC3 : kind == "DELETE" ? 0xC4 : kind == "UPDATE" ? 0xC5 : 0);
            int n; using (var c = Cmd(sql)) n = c.ExecuteNonQuery();
            Emit(cmd != 0 ? new Res { Count = n, Cmd = cmd } : new Res());
            return null;
        }

        void Query(string sql)
        {
            using (var c = Cmd(sql)) using (var r = c.ExecuteReader())
            {
                int n = r.FieldCount;
                var res = new Res { Names = new string[n], Decl = new string[n], Rows = new List<object[]>(), Cmd = 0xC1 };
                for (int i = 0; i < n; i++) { res.Names[i] = r.GetName(i); res.Decl[i] = (r.GetDataTypeName(i) ?? "").ToUpperInvariant(); }
                while (r.Read())
                {
                    var row = new object[n];
                    for (int i = 0; i < n; i++)
                    {
                        try { row[i] = r.GetValue(i); }
                        catch (Exception)
                        {   // a DATETIME column holding text Mono.Data.Sqlite can't parse
                            string s = null; DateTime d;
                            try { s = r.GetString(i); } catch (Exception) { }
                            row[i] = s != null && DateTime.TryParse(s, Inv, DateTimeStyles.None, out d) ? (object)d : DBNull.Value;
                        }
                    }
                    res.Rows.Add(row);
                }
                res.Count = res.Rows.Count;
                Emit(res);
            }
        }

        // SELECT ... INTO t FROM ... : a table with the declared types of the selected columns, then INSERT ... SELECT
        void SelectInto(List<N> t, int j)
        {
            N target = t[j + 1];
            var sel = t.Take(j).Concat(t.Skip(j + 2)).ToList();
            string sql = Ser(Rw(sel)), name = "\"" + target.T.Replace("\"", "\"\"") + "\"";
            var ps = P.Select(x => new SqliteParameter(x.ParameterName, x.Value)).ToList();
            var cols = new List<string>();
            using (var c = Cmd(sql)) using (var r = c.ExecuteReader())
                for (int i = 0; i < r.FieldCount; i++)
                {
                    string d = r.GetDataTypeName(i) ?? "";
                    if (d == "" || d == "Object") d = ""; // no declared type
                    cols.Add("\"" + r.GetName(i).Replace("\"", "\"\"") + "\" " + d);
                }
            Sql("CREATE " + (target.K == 't' ? "TEMP " : "") + "TABLE " + name + " (" + string.Join(", ", cols) + ")");
            P = ps;
            int n; using (var c = Cmd("INSERT INTO " + name + " " + sql)) n = c.ExecuteNonQuery();
            Emit(new Res { Count = n, Cmd = 0xC3 });
        }

        static bool IsTableConstraint(List<N> d) { return Set("CONSTRAINT PRIMARY UNIQUE FOREIGN CHECK INDEX").Contains(U(d, 0)); }

        // one column definition: T-SQL types and IDENTITY made SQLite's; char columns compare case-insensitively as on the server
        static List<N> ColDef(List<N> d, ref string idCol)
        {
            var o = new List<N> { d[0] };
            int i = 1; bool id = false, chr = false;
            if (i < d.Count && (d[i].K == 'w' || d[i].K == 'q'))
            {
                var ty = new N('w', d[i].T); chr = d[i].T.ToUpperInvariant().Contains("CHAR") || W(ty, "TEXT") || W(ty, "NTEXT");
                o.Add(ty); i++;
                // The length in parentheses is copied, but SQLite does not enforce it, so a longer
                // value is stored whole where SQL Server would raise a truncation error.
                if (i < d.Count && d[i].K == 'g') { if (!d[i].Kids.Any(k => W(k, "MAX"))) o.Add(d[i]); i++; }
            }
            var rest = new List<N>();
            for (; i < d.Count; i++)
            {
                if (W(d[i], "IDENTITY")) { id = true; if (d.Count > i + 1 && d[i + 1].K == 'g') i++; }
                else if (W(d[i], "COLLATE")) i++;
                else if (W(d[i], "CLUSTERED") || W(d[i], "NONCLUSTERED") || W(d[i], "ROWGUIDCOL")) { }
                else rest.Add(d[i]);
            }
            if (id)
            {
                idCol = d[0].T;
                // The seed and increment of IDENTITY(seed, increment) are dropped, so values start
                // at 1 and step by 1 whatever was declared: IDENTITY(100, 10) still gives 1, 2, 3.
                o = new List<N> { d[0], Raw("INTEGER PRIMARY KEY AUTOINCREMENT") };
                for (int k = 0; k < rest.Count; k++)
                {
                    if (W(rest[k], "PRIMARY") || W(rest[k], "NULL")) { if (W(rest[k], "PRIMARY")) k++; continue; }
                    if (W(rest[k], "NOT") && W(At(rest, k + 1), "NULL")) { k++; continue; }
                    o.Add(rest[k]);
                }
            }
            else o.AddRange(rest);
            // SQLite's NOCASE folds only ASCII letters, so 'É' and 'é' still compare unequal,
            // unlike SQL Server's case-insensitive collations.
            if (chr) o.Add(Raw("COLLATE NOCASE"));
            return o;
        }

        void CreateTable(List<N> t)
        {
            int g = t.FindIndex(n => n.K == 'g');
            if (g < 0) throw new SqlErr("Incorrect syntax near 'TABLE'.");
            var defs = new List<List<N>>(); string idCol = null;
            foreach (var d in Split(t[g].Kids))
            {
                if (d.Count == 0) continue;
                if (IsTableConstraint(d))
                {
                    if (W(d[0], "INDEX")) continue;
                    var pk = d.FirstOrDefault(n => n.K == 'g');
                    if (d.Any(n => W(n, "PRIMARY")) && idCol != null && pk != null && pk.Kids.Any(n => string.Equals(n.T, idCol, StringComparison.OrdinalIgnoreCase))) continue;
                    defs.Add(d.TakeWhile(n => !W(n, "WITH") && !W(n, "ON")).Where(n => !W(n, "CLUSTERED") && !W(n, "NONCLUSTERED")).ToList());
                }
                else defs.Add(ColDef(d, ref idCol));
            }
            var o = new List<N> { Raw(t[2].K == 't' ? "CREATE TEMP TABLE" : "CREATE TABLE") };
            o.AddRange(t.Skip(2).Take(g - 2));
            var body = new List<N>();
            foreach (var d in defs) { if (body.Count > 0) body.Add(new N('o', ",") { Sp = false }); body.AddRange(d); }
            o.Add(G(body));
            using (var c = Cmd(Ser(o))) c.ExecuteNonQuery();
            Emit(new Res());
        }

        void AlterTable(List<N> t)
        {
            int a = t.FindIndex(2, n => W(n, "ADD") || W(n, "ALTER") || W(n, "DROP") || W(n, "WITH") || W(n, "NOCHECK") || W(n, "CHECK"));
            if (a < 0) throw new SqlErr("Incorrect syntax near 'ALTER TABLE'.");
            var name = t.Skip(2).Take(a - 2).ToList();
            if (W(t[a], "DROP") && W(At(t, a + 1), "COLUMN")) { Generic(t, ""); return; }
            if (W(t[a], "ADD") && !IsTableConstraint(t.Skip(a + 1).ToList()) && !W(At(t, a + 1), "DEFAULT"))
            {
                var rest = t.Skip(a + 1).ToList();
                int w = rest.FindIndex(n => W(n, "WITH")); // WITH VALUES: SQLite fills existing rows with the default anyway
                if (w >= 0 && W(At(rest, w + 1), "VALUES")) rest.RemoveRange(w, 2);
                foreach (var d in Split(rest))
                {
                    string idc = null;
                    var o = new List<N> { Raw("ALTER TABLE") }; o.AddRange(name); o.Add(Raw("ADD COLUMN")); o.AddRange(ColDef(d, ref idc));
                    using (var c = Cmd(Ser(o))) c.ExecuteNonQuery();
                }
            }
            // ALTER COLUMN, ADD DEFAULT ... FOR, constraints: no effect on SQLite
            Emit(new Res());
        }

        void CreateProc(List<N> t, bool replace)
        {
            int a = t.FindIndex(n => W(n, "AS"));
            if (a < 0) throw new SqlErr("Incorrect syntax near 'PROCEDURE'.");
            int p = 2; string name = null;
            for (; p < a && (t[p].K == 'w' || t[p].K == 'q' || Op(t[p], ".")); p++) if (!Op(t[p], ".")) name = t[p].T;
            var pars = t.Skip(p).Take(a - p).ToList();
            if (pars.Count == 1 && pars[0].K == 'g') pars = pars[0].Kids;
            if (!replace && Convert.ToInt64(Scalar1("SELECT count(*) FROM __procs WHERE name=@p0", name)) > 0)
                throw new SqlErr("There is already an object named '" + name + "' in the database.");
            Sql("INSERT OR REPLACE INTO __procs(name, params, body) VALUES(@p0, @p1, @p2)", name, RawText(pars), RawText(t.Skip(a + 1)));
            Emit(new Res());
        }

        static string RawText(IEnumerable<N> l)
        {
            var sb = new StringBuilder();
            foreach (var n in l) { if (n.Sp && sb.Length > 0) sb.Append(' '); sb.Append(n.K == 'g' ? "(" + RawText(n.Kids) + ")" : n.K == 's' ? "N'" + n.T.Replace("'", "''") + "'" : n.K == 'q' ? "[" + n.T + "]" : n.R); }
            return sb.ToString();
        }

        void ExecStmt(List<N> t)
        {
            int i = 1; string ret = null;
            if (At(t, 1) != null && t[1].K == 'v' && Op(At(t, 2), "=")) { ret = t[1].T.ToLowerInvariant(); i = 3; }
            string name = null;
            for (; i < t.Count && (t[i].K == 'w' || t[i].K == 'q' || Op(t[i], ".")); i++) if (!Op(t[i], ".")) name = t[i].T;
            var args = new List<KeyValuePair<string, object>>();
            if (i < t.Count)
                foreach (var d in Split(t.Skip(i).ToList()))
                {
                    var e = d.Where(n => !W(n, "OUTPUT") && !W(n, "OUT")).ToList();
                    if (e.Count > 1 && e[0].K == 'v' && Op(e[1], "=")) args.Add(new KeyValuePair<string, object>(e[0].T, Scalar(e.Skip(2).ToList())));
                    else args.Add(new KeyValuePair<string, object>(null, Scalar(e)));
                }
            int r = Call(name, args);
            if (ret != null) V[ret] = r;
        }

        public int Call(string name, List<KeyValuePair<string, object>> args)
        {
            string pars = null, body = null;
            using (var c = Cmd("SELECT params, body FROM __procs WHERE name=@p0", name)) using (var r = c.ExecuteReader())
                if (r.Read()) { pars = r.GetString(0); body = r.GetString(1); }
            if (body == null) throw new SqlErr("Could not find stored procedure '" + name + "'.");
            if (depth > 30) throw new SqlErr("Maximum stored procedure nesting level exceeded (limit 32).");
            var pv = new Dictionary<string, object>(); int pos = 0;
            foreach (var d in Split(Lex(pars)))
            {
                if (d.Count == 0) continue;
                string pn = d[0].T; int e = d.FindIndex(n => Op(n, "="));
                int k = args.FindIndex(x => string.Equals(x.Key, pn, StringComparison.OrdinalIgnoreCase));
                object v;
                if (k >= 0) v = args[k].Value;
                else if (pos < args.Count && args[pos].Key == null) v = args[pos].Value;
                else if (e > 0) v = Scalar(d.Skip(e + 1).Where(n => !W(n, "OUTPUT") && !W(n, "OUT") && !W(n, "READONLY")).ToList());
                else throw new SqlErr("Procedure or function '" + name + "' expects parameter '" + pn + "', which was not supplied.");
                pos++;
                string ty = U(d, 1);
                if (v is string && (ty.EndsWith("INT") || ty == "BIT")) { long l; if (long.TryParse((string)v, out l)) v = l; }
                pv[pn.ToLowerInvariant()] = v;
            }
            var saved = V; V = pv; depth++;
            try { return Batch(body, pv) ?? 0; }
            finally { V = saved; depth--; }
        }

        // ---------- rewriting T-SQL for SQLite ----------
        List<N> Rw(List<N> src)
        {
            var l = new List<N>();
            for (int i = 0; i < src.Count; i++)
            {
                var n = src[i]; N nx = At(src, i + 1);
                if ((W(n, "dbo") || (n.K == 'q' && n.T.ToLowerInvariant() == "dbo")) && Op(nx, ".")) { i++; if (At(src, i + 1) != null) src[i + 1].Sp = n.Sp; continue; }
                if (n.K == 'g') { l.Add(new N('g', "(") { Sp = n.Sp, Kids = Rw(n.Kids) }); continue; }
                if (n.K == 'w' && nx != null && nx.K == 'g')
                {
                    var kids = Rw(nx.Kids); var f = Func(n.T.ToUpperInvariant(), kids);
                    if (f != null) { f.Sp = n.Sp; l.Add(f); }
                    else { l.Add(n); l.Add(new N('g', "(") { Sp = nx.Sp, Kids = kids }); }
                    i++; continue;
                }
                // Both @@IDENTITY and SCOPE_IDENTITY() become last_insert_rowid(), so they always
                // agree, and they also move after an insert into a table with no identity column,
                // which SQL Server's functions do not.
                if (n.K == 'v' && n.T.ToUpperInvariant() == "@@IDENTITY") { l.Add(new N('r', "last_insert_rowid()") { Sp = n.Sp }); continue; }
                l.Add(n);
            }
            // TOP n -> LIMIT n at the end of this level
            for (int i = 0; i + 2 < l.Count; i++)
                if (W(l[i], "SELECT") && (W(l[i + 1], "TOP") || (W(l[i + 1], "DISTINCT") && W(At(l, i + 2), "TOP"))))
                {
                    int k = W(l[i + 1], "TOP") ? i + 1 : i + 2;
                    N lim = At(l, k + 1); if (lim == null) break;
                    l.RemoveRange(k, 2);
                    // TOP n PERCENT is removed with no LIMIT added, so every row comes back: TOP
                    // 10 PERCENT of 50 rows gives all 50, not 5.
                    if (W(At(l, k), "PERCENT")) { l.RemoveAt(k); continue; }
                    l.Add(Raw("LIMIT")); l.Add(lim); lim.Sp = true;
                }
            // string + string -> ||
            for (int i = 1; i + 1 < l.Count; i++)
                if (Op(l[i], "+") && (IsStr(l[i - 1]) || IsStr(l[i + 1]))) l[i] = new N('r', "||") { Sp = l[i].Sp };
            // a plain column reference in a select list is named as written, as SQL Server names it
            for (int i = 0; i < l.Count; i++)
            {
                if (!W(l[i], "SELECT")) continue;
                int s = W(At(l, i + 1), "DISTINCT") ? i + 2 : i + 1, e = s;
                while (true)
                {
                    while (e < l.Count && !Op(l[e], ",") && !(l[e].K == 'w' && (FromEnd.Contains(l[e].T) || W(l[e], "FROM") || W(l[e], "INTO")))) e++;
                    bool one = e - s == 1, dotted = e - s == 3 && Op(l[s + 1], ".");
                    var last = l[e - 1];
                    if ((one || dotted) && (last.K == 'w' || last.K == 'q') && (one || l[s].K == 'w' || l[s].K == 'q'))
                    { l.Insert(e, Raw("AS \"" + last.T.Replace("\"", "\"\"") + "\"")); l[e].Sp = true; e++; }
                    if (e >= l.Count || !Op(l[e], ",")) break;
                    s = ++e;
                }
                i = e;
            }
            return Joins(l);
        }

        bool IsStr(N n)
        {
            object v;
            return n.K == 's' || (n.K == 'v' && V.TryGetValue(n.T.ToLowerInvariant(), out v) && v is string);
        }

        const string Now = "strftime('%Y-%m-%d %H:%M:%f','now','localtime')";

        // a call f(args) whose arguments are already rewritten; null when f needs no change
        static N Func(string f, List<N> a)
        {
            var args = Split(a);
            Func<object[], N> g = parts =>
            {
                var l = new List<N>();
                foreach (var p in parts) { if (p is string) l.Add(Raw((string)p)); else l.Add(G((List<N>)p)); }
                return G(l);
            };
            switch (f)
            {
                case "GETDATE": return Raw(Now);
                case "SCOPE_IDENTITY": return Raw("last_insert_rowid()");
                case "DATEDIFF": // day boundaries crossed
                    if (U(args[0], 0) != "DAY" && U(args[0], 0) != "DD") throw new SqlErr("Only DATEDIFF(day, ...) is supported.");
                    return g(new object[] { "CAST(julianday(date(", args[2], "))-julianday(date(", args[1], ")) AS INTEGER)" });
                case "CONVERT":
                    {
                        string ty = U(args[0], 0); var x = args[1];
                        if (ty.Contains("CHAR"))
                        {   // styles 23, 120, 121: the leading part of the stored text
                            // Only styles 23, 120 and 121 are honoured, by cutting the stored text
                            // to 10, 19 or 23 characters. Any other style, or none, takes up to 30
                            // characters of the stored text as it is instead of formatting the
                            // value, so CONVERT(varchar, d, 103) still gives the stored yyyy-MM-dd
                            // text rather than dd/mm/yyyy.
                            int st = args.Count > 2 ? int.Parse(args[2][0].T, Inv) : 0, len = st == 23 ? 10 : st == 120 ? 19 : st == 121 ? 23 : 30;
                            var lg = args[0].FirstOrDefault(n => n.K == 'g');
                            if (lg != null && lg.Kids.Count == 1 && lg.Kids[0].K == 'n') len = Math.Min(len, int.Parse(lg.Kids[0].T, Inv));
                            return g(new object[] { "substr(CAST(", x, "AS TEXT),1," + len + ")" });
                        }
                        // Conversion to a date type returns the value unchanged. Every numeric
                        // target that is not an integer or BIT, decimal included, becomes REAL.
                        return ty.Contains("DATE") ? G(x) : g(new object[] { "CAST(", x, "AS " + (ty.EndsWith("INT") || ty == "BIT" ? "INTEGER)" : "REAL)") });
                    }
                case "OBJECT_ID":
                    {
                        string nm = a.Count == 1 && a[0].K == 's' ? a[0].T.Split('.').Last().Trim('[', ']') : null;
                        if (nm == null) return null;
                        return Raw("(SELECT id FROM sysobjects WHERE name='" + nm.Replace("'", "''") + "')");
                    }
                case "OBJECTPROPERTY":
                    {
                        string p = args.Count == 2 && args[1].Count == 1 ? args[1][0].T.ToUpperInvariant() : "";
                        // Any property other than IsProcedure is answered as "id below 1000000",
                        // so IsUserTable also gives 1 for views, triggers and indexes.
                        return g(new object[] { "(", args[0], p == "ISPROCEDURE" ? ">= 1000000)" : "< 1000000)" });
                    }
            }
            return null;
        }

        // A JOIN B JOIN C ON x ON y (ON clauses deferred) -> A JOIN (B JOIN C ON x) ON y; A RIGHT JOIN B ON x -> B LEFT JOIN A ON x,
        // so that the rows come out in the order of the right side, as SQL Server's plans give them
        static bool JoinAt(List<N> l, int p) { return p < l.Count && l[p].K == 'w' && JoinW.Contains(l[p].T) && !(At(l, p + 1) != null && l[p + 1].K == 'g'); }

        static List<N> Joins(List<N> l)
        {
            for (int i = 0; i < l.Count; i++)
            {
                if (!W(l[i], "FROM")) continue;
                int e = i + 1; while (e < l.Count && !(l[e].K == 'w' && (FromEnd.Contains(l[e].T) || W(l[e], "FROM")))) e++;
                int pending = 0; bool redo = false;
                for (int j = i + 1; j < e; j++)
                {
                    if (W(l[j], "ON")) pending--;
                    else if (JoinAt(l, j))
                    {
                        if (pending > 0 || W(l[j], "RIGHT")) redo = true;
                        if (!W(l[j], "CROSS")) pending++;
                        while (j < e && !W(l[j], "JOIN")) j++;
                    }
                }
                if (!redo) continue;
                var seg = l.Skip(i + 1).Take(e - i - 1).ToList(); int p = 0;
                var o = Chain(seg, ref p, false);
                l = l.Take(i + 1).Concat(o).Concat(l.Skip(e)).ToList();
            }
            return l;
        }

        static List<N> Wrap(List<N> l) { return l.Any(n => W(n, "JOIN")) ? new List<N> { G(l) } : l; }

        static List<N> Chain(List<N> s, ref int p, bool right)
        {
            var t = new List<N>();
            while (p < s.Count && !W(s[p], "ON") && !JoinAt(s, p)) t.Add(s[p++]);
            while (p < s.Count)
            {
                if (W(s[p], "ON")) { if (right) break; t.Add(s[p++]); continue; }
                var jt = new List<N>();
                while (!W(s[p], "JOIN")) jt.Add(s[p++]);
                jt.Add(s[p++]);
                var r = Chain(s, ref p, true);
                var cond = new List<N>();
                if (!W(jt[0], "CROSS") && p < s.Count && W(s[p], "ON"))
                    do cond.Add(s[p++]); while (p < s.Count && !W(s[p], "ON") && !JoinAt(s, p));
                if (W(jt[0], "RIGHT")) t = r.Concat(new[] { Raw("LEFT JOIN") }).Concat(Wrap(t)).Concat(cond).ToList();
                else t = t.Concat(jt).Concat(Wrap(r)).Concat(cond).ToList();
            }
            return t;
        }

        string Ser(List<N> l)
        {
            var sb = new StringBuilder(); Ser(l, sb); return sb.ToString();
        }

        void Ser(List<N> l, StringBuilder sb)
        {
            foreach (var n in l)
            {
                if (n.Sp && sb.Length > 0 && sb[sb.Length - 1] != '(') sb.Append(' ');
                switch (n.K)
                {
                    case 'g': sb.Append('('); Ser(n.Kids, sb); sb.Append(')'); break;
                    case 'q': case 't': sb.Append('"').Append(n.T.Replace("\"", "\"\"")).Append('"'); break;
                    case 's': sb.Append('\'').Append(n.T.Replace("'", "''")).Append('\''); break;
                    case 'v':
                        object v;
                        if (!V.TryGetValue(n.T.ToLowerInvariant(), out v)) throw new SqlErr("Must declare the scalar variable \"" + n.T + "\".");
                        string pn = "@p" + P.Count; P.Add(new SqliteParameter(pn, ToDb(v))); sb.Append(pn); break;
                    default: sb.Append(n.R); break;
                }
            }
        }

        static object ToDb(object v)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            if (v is DateTime) return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);
            if (v is bool) return (bool)v ? 1L : 0L;
            // Decimals are bound as double, so values beyond about 15 significant digits lose
            // precision, unlike SQL Server's exact decimal.
            if (v is decimal) return (double)(decimal)v;
            if (v is Guid || v is TimeSpan || v is DateTimeOffset) return Convert.ToString(v, Inv);
            return v;
        }

        // ---------- SQLite helpers ----------
        SqliteCommand Cmd(string sql, params object[] args)
        {
            var c = db.CreateCommand(); c.CommandText = sql;
            foreach (var p in P) c.Parameters.Add(p);
            for (int i = 0; i < args.Length; i++) c.Parameters.Add(new SqliteParameter("@p" + i, ToDb(args[i])));
            P = new List<SqliteParameter>();
            return c;
        }

        int Sql(string sql, params object[] args) { using (var c = Cmd(sql, args)) return c.ExecuteNonQuery(); }

        object Scalar1(string sql, params object[] args) { using (var c = Cmd(sql, args)) { var v = c.ExecuteScalar(); return v is DBNull ? null : v; } }

        object Scalar(List<N> expr) { return Scalar1("SELECT " + Ser(Rw(expr))); }
    }
}
