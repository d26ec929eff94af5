/*
 * Stand-in for SQL Server's query engine: one client session. It runs T-SQL batches, procedure
 * calls and transactions on SQLite (Mono.Data.Sqlite), one database file per database name,
 * rewriting the T-SQL forms the project sends into SQLite and sending the results back as
 * TDS tokens through TokenWriter. Catalog views, DDL and procedures are in Schema.cs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace GARLAVEX.Stubs.SqlServer
{
    class Scope
    {
        public Dictionary<string, object> V = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, Col> T = new Dictionary<string, Col>(StringComparer.OrdinalIgnoreCase);
    }

    class ReturnSignal : Exception { public object Value; }

    partial class Session
    {
        public static readonly Encoding Ansi = GetAnsi();
        static Encoding GetAnsi() { try { return Encoding.GetEncoding(1252); } catch { return Encoding.GetEncoding(28591); } }
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
        const string NowSql = "strftime('%Y-%m-%d %H:%M:%f','now','localtime')";

        readonly Server srv;
        public TokenWriter Out;
        public string Database, loginDb;
        SqliteConnection cn;
        int tranCount, procDepth;
        // SQL Server locks rows, SQLite the whole database file: a transaction that starts writing while
        // another session's transaction holds the write lock (in practice the same client's outer
        // transaction, waiting on this one: DataAccess RequiresNew) would fail once busy_timeout runs
        // out. After a short wait it runs inside that transaction as a savepoint instead, and so is
        // undone with it if that one rolls back.
        static readonly Dictionary<string, Session> writers = new Dictionary<string, Session>(StringComparer.OrdinalIgnoreCase);
        Session host;
        string hostPoint;
        bool writing;
        SqliteConnection Conn { get { return host != null ? host.cn : cn; } }
        bool inRpc;
        long txnDesc;
        static long nextDesc;
        long identity, rowcount;
        bool nocount, fmtOnly, browse;
        readonly List<string> savepoints = new List<string>();
        List<Tok> T;   // tokens of the text being run
        string src;    // and that text

        public Session(Server srv) { this.srv = srv; }

        // ---------------------------------------------------------------- connection and state
        public void Use(string db, bool login)
        {
            if (string.Equals(db, Database, StringComparison.OrdinalIgnoreCase)) return;
            if (tranCount > 0) throw new SqlError(226, "USE statement not allowed within multi-statement transaction.");
            string path = srv.DbPath(db);
            bool created = false;
            if (!File.Exists(path))
            {
                if (!login && !srv.CreateOnUse) throw new SqlError(911, string.Format("Database '{0}' does not exist. Make sure that the name is entered correctly.", db));
                created = true;
            }
            if (cn != null) cn.Dispose();
            cn = new SqliteConnection("Data Source=" + path + ";Version=3;Journal Mode=WAL;");
            cn.Open();
            Run("PRAGMA busy_timeout=10000");
            Run("CREATE TABLE IF NOT EXISTS __procs(name TEXT PRIMARY KEY COLLATE NOCASE, type TEXT, tbl TEXT COLLATE NOCASE, body TEXT)");
            Run("CREATE TABLE IF NOT EXISTS __dbts(v INTEGER)");
            string old = Database;
            Database = db;
            if (login) loginDb = db;
            if (created) srv.Seed(this, db);
            if (!login && Out != null)
            {
                Out.EnvChange(1, db, old ?? "");
                Out.Message(false, 5701, 0, "Changed database context to '" + db + "'.");
            }
        }

        public void Reset()
        {
            if (tranCount > 0) { try { EndTran(false); } catch { } }
            tranCount = 0; savepoints.Clear(); nocount = fmtOnly = browse = false;
            if (!string.Equals(Database, loginDb, StringComparison.OrdinalIgnoreCase)) { var o = Out; Out = null; Use(loginDb, false); Out = o; }
        }

        public void Close()
        {
            try { if (tranCount > 0) EndTran(false); } catch { }
            if (cn != null) cn.Dispose();
        }

        // ---------------------------------------------------------------- SQLite helpers
        static object ToDb(object v)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            if (v is DateTime) return ((DateTime)v).ToString(DateFormat, Inv);
            if (v is Guid) return ((Guid)v).ToString().ToUpperInvariant();
            if (v is bool) return (bool)v ? 1L : 0L;
            if (v is decimal) return (double)(decimal)v;
            if (v is float) return (double)(float)v;
            if (v is int || v is short || v is byte || v is sbyte || v is ushort || v is uint) return Convert.ToInt64(v);
            return v;
        }

        SqliteCommand Cmd(string sql, List<KeyValuePair<string, object>> ps)
        {
            if (tranCount > 0 && !writing && host == null && !Regex.IsMatch(sql, @"^\s*(SELECT|PRAGMA|BEGIN|COMMIT|ROLLBACK|SAVEPOINT|RELEASE)\b", RegexOptions.IgnoreCase))
                ClaimWrite();
            var c = Conn.CreateCommand();
            c.CommandText = sql;
            c.CommandTimeout = 10;
            if (ps != null) foreach (var p in ps) c.Parameters.Add(new SqliteParameter(p.Key, ToDb(p.Value)));
            return c;
        }

        public int Run(string sql, List<KeyValuePair<string, object>> ps = null)
        {
            using (var c = Cmd(sql, ps)) return c.ExecuteNonQuery();
        }

        public object Scalar(string sql, List<KeyValuePair<string, object>> ps = null)
        {
            using (var c = Cmd(sql, ps)) { var v = c.ExecuteScalar(); return v is DBNull ? null : v; }
        }

        public List<object[]> Rows(string sql, List<KeyValuePair<string, object>> ps = null)
        {
            var list = new List<object[]>();
            using (var c = Cmd(sql, ps))
            using (var r = c.ExecuteReader())
                while (r.Read()) { var row = new object[r.FieldCount]; r.GetValues(row); list.Add(row); }
            return list;
        }

        // ---------------------------------------------------------------- requests
        public void Batch(string sql)
        {
            try
            {
                Exec(sql, new Scope());
                Out.Done(0xFD, 0, 0, 0);
            }
            catch (Exception e) { Fail(e, 0xFD); }
        }

        void Fail(Exception e, byte done)
        {
            var err = ToError(e);
            if (srv.Verbose) Console.Error.WriteLine("error {0}: {1}", err.Number, err.Message);
            // In this stub every error goes out with severity 16 and state 0, whatever raised it,
            // while SQL Server sends the severity and state of the actual error.
            Out.Message(true, err.Number, 16, err.Message);
            Out.Done(done, 2, 0, 0);
        }

        static SqlError ToError(Exception e)
        {
            if (e is SqlError) return (SqlError)e;
            // In this stub RETURN in a plain batch becomes error 50000, unlike SQL Server, which
            // accepts RETURN there and simply ends the batch.
            if (e is ReturnSignal) return new SqlError(50000, "RETURN outside a procedure");
            string m = e.Message;
            var sq = e as SqliteException;
            if (sq != null)
            {
                m = m.Replace("\r", "").Replace("\n", " ");
                var mt = Regex.Match(m, "no such table: (\\S+)");
                if (mt.Success) return new SqlError(208, string.Format("Invalid object name '{0}'.", mt.Groups[1].Value.Replace("main.", "")));
                mt = Regex.Match(m, "no such column: (\\S+)");
                if (mt.Success) return new SqlError(207, string.Format("Invalid column name '{0}'.", mt.Groups[1].Value));
                if (m.Contains("UNIQUE constraint failed")) return new SqlError(2627, "Violation of UNIQUE KEY constraint. Cannot insert duplicate key. " + m);
                if (m.Contains("NOT NULL constraint failed")) return new SqlError(515, "Cannot insert the value NULL into column. " + m);
                if (m.Contains("already exists")) return new SqlError(2714, "There is already an object with that name in the database. " + m);
            }
            // SQLite errors other than the four mapped above, and every other exception, reach the
            // client as error 50000 carrying the raw message, unlike SQL Server, which gives each
            // error its own number.
            return new SqlError(50000, m);
        }

        /// <summary>An RPC request: sp_executesql or a stored procedure by name.</summary>
        public void Rpc(string proc, List<RpcParam> ps)
        {
            inRpc = true;
            try
            {
                int status = 0;
                var outputs = new List<KeyValuePair<int, RpcParam>>();
                string name = ProcName(proc);
                if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    var sc = new Scope();
                    for (int i = 2; i < ps.Count; i++)
                    {
                        sc.V[ps[i].Name] = ps[i].Value; sc.T[ps[i].Name] = ps[i].Type;
                        if (ps[i].Output) outputs.Add(new KeyValuePair<int, RpcParam>(i, ps[i]));
                    }
                    if (ps.Count > 1 && ps[1].Value is string) Declare(Lexer.Lex("DECLARE " + ps[1].Value), 1, sc, false);
                    procDepth++;
                    try { Exec(Convert.ToString(ps[0].Value), sc); } finally { procDepth--; }
                    foreach (var o in outputs) o.Value.Value = sc.V[o.Value.Name];
                }
                else
                {
                    var args = ps.Select(p => new Arg { Name = p.Name, Value = p.Value, Output = p.Output, Type = p.Type }).ToList();
                    status = RunProc(name, args);
                    for (int i = 0; i < ps.Count; i++)
                        if (ps[i].Output) { ps[i].Value = args[i].Value; outputs.Add(new KeyValuePair<int, RpcParam>(i, ps[i])); }
                }
                Out.W.Write((byte)0x79); Out.W.Write(status);
                foreach (var o in outputs)
                {
                    var p = o.Value;
                    Out.W.Write((byte)0xAC); Out.W.Write((ushort)o.Key); Out.BVar(p.Name); Out.W.Write((byte)1);
                    Out.W.Write(0); Out.W.Write((ushort)1);
                    Out.TypeInfo(p.Type, false);
                    Out.Value(p.Type, Typed(ToDb(p.Value), p.Type));
                }
                Out.Done(0xFE, 0, 0xE0, 0);
            }
            catch (Exception e) { Fail(e, 0xFE); }
            finally { inRpc = false; }
        }

        // ---------------------------------------------------------------- transactions
        void ClaimWrite()
        {
            Session w = null;
            for (int i = 0; i < 40; i++)
            {
                lock (writers)
                {
                    if (!writers.TryGetValue(Database, out w) || w.tranCount == 0) { writers[Database] = this; writing = true; return; }
                }
                System.Threading.Thread.Sleep(50);
            }
            Run("ROLLBACK");    // this transaction has only read so far
            hostPoint = "__joined" + txnDesc;
            host = w;
            Run("SAVEPOINT " + Q(hostPoint));
        }

        void EndTran(bool commit)
        {
            try
            {
                if (host == null) Run(commit ? "COMMIT" : "ROLLBACK");
                else
                {
                    if (!commit) Run("ROLLBACK TO " + Q(hostPoint));
                    Run("RELEASE " + Q(hostPoint));
                }
            }
            finally
            {
                lock (writers) { Session w; if (writers.TryGetValue(Database, out w) && w == this) writers.Remove(Database); }
                host = null; writing = false;
            }
        }

        public void BeginTran(string name)
        {
            if (tranCount == 0)
            {
                Run("BEGIN");
                txnDesc = System.Threading.Interlocked.Increment(ref nextDesc);
                Out.EnvChangeBytes(8, BitConverter.GetBytes(txnDesc), new byte[0]);
            }
            tranCount++;
        }

        public void CommitTran()
        {
            if (tranCount == 0) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            if (--tranCount > 0) return;
            EndTran(true);
            savepoints.Clear();
            Out.EnvChangeBytes(9, new byte[0], BitConverter.GetBytes(txnDesc));
        }

        public void RollbackTran(string name)
        {
            if (tranCount == 0) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            if (!string.IsNullOrEmpty(name) && savepoints.Contains(name, StringComparer.OrdinalIgnoreCase))
            {
                Run("ROLLBACK TO " + Q(name));
                return;
            }
            EndTran(false);
            tranCount = 0; savepoints.Clear();
            Out.EnvChangeBytes(10, new byte[0], BitConverter.GetBytes(txnDesc));
        }

        public void SaveTran(string name)
        {
            if (tranCount == 0) throw new SqlError(628, "Cannot issue SAVE TRANSACTION when there is no active transaction.");
            Run("SAVEPOINT " + Q(name));
            savepoints.Add(name);
        }

        // ---------------------------------------------------------------- statement runner
        static readonly HashSet<string> StartKw = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            "SELECT","INSERT","UPDATE","DELETE","CREATE","ALTER","DROP","DECLARE","SET","IF","ELSE","BEGIN","END","EXEC","EXECUTE",
            "RETURN","USE","TRUNCATE","BACKUP","PRINT","COMMIT","ROLLBACK","SAVE","WHILE","RAISERROR","GO" };

        /// <summary>Runs a T-SQL text in a scope.</summary>
        public void Exec(string sql, Scope sc)
        {
            var saveT = T; var saveSrc = src;
            T = Lexer.Lex(sql); src = sql;
            try
            {
                int i = 0;
                while (i < T.Count) i = Stmt(i, T.Count, sc, true);
            }
            finally { T = saveT; src = saveSrc; }
        }

        Tok At(int i) { return i < T.Count ? T[i] : new Tok { K = K.Op, S = "" }; }

        int Match(int i)
        {
            int d = 0;
            for (; i < T.Count; i++)
            {
                if (T[i].Op("(")) d++;
                else if (T[i].Op(")") && --d == 0) return i;
            }
            throw new SqlError(102, "Incorrect syntax: missing ')'.");
        }

        /// <summary>Where the statement that starts at s ends (exclusive).</summary>
        int StmtEnd(int s, int e)
        {
            string kind = T[s].U;
            if ((kind == "CREATE" || kind == "ALTER") && (At(s + 1).Is("PROC") || At(s + 1).Is("PROCEDURE") || At(s + 1).Is("TRIGGER") || At(s + 1).Is("VIEW") || At(s + 1).Is("FUNCTION"))) return e;
            int depth = 0, cases = 0;
            bool sawSet = false, sawValues = false, sawSelect = false;
            for (int i = s + 1; i < e; i++)
            {
                var t = T[i];
                if (t.Op("(")) depth++;
                else if (t.Op(")")) depth--;
                else if (depth == 0 && t.Op(";")) return i;
                else if (depth == 0 && t.K == K.Word)
                {
                    string u = t.U;
                    if (u == "CASE") { cases++; continue; }
                    if (u == "END" && cases > 0) { cases--; continue; }
                    if (u == "VALUES") sawValues = true;
                    if (!StartKw.Contains(u)) continue;
                    var prev = T[i - 1];
                    if (u == "SELECT" && (prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT"))) continue;
                    if (u == "SELECT" && kind == "INSERT" && !sawValues && !sawSelect) { sawSelect = true; continue; }
                    if (u == "SET" && kind == "UPDATE" && !sawSet) { sawSet = true; continue; }
                    if (kind == "ALTER" && (u == "ALTER" || u == "DROP") && (At(i + 1).Is("COLUMN") || At(i + 1).Is("CONSTRAINT"))) continue;
                    if (kind == "DELETE" && u == "DELETE") continue;
                    return i;
                }
            }
            return e;
        }

        int SkipSemis(int i, int e) { while (i < e && T[i].Op(";")) i++; return i; }

        /// <summary>Runs (or, with run false, skips) one statement; returns where the next starts.</summary>
        int Stmt(int s, int e, Scope sc, bool run)
        {
            s = SkipSemis(s, e);
            if (s >= e) return e;
            var t = T[s];
            string u = t.K == K.Word ? t.U : "";
            if (u == "IF")
            {
                int c = s + 1, depth = 0;
                for (; c < e; c++)
                {
                    if (T[c].Op("(")) depth++; else if (T[c].Op(")")) depth--;
                    else if (depth == 0 && T[c].K == K.Word && StartKw.Contains(T[c].S)) break;
                }
                bool cond = run && Truth(s + 1, c, sc);
                int next = Stmt(c, e, sc, run && cond);
                next = SkipSemis(next, e);
                if (next < e && T[next].Is("ELSE")) next = Stmt(next + 1, e, sc, run && !cond);
                return next;
            }
            if (u == "WHILE")
            {
                int c = s + 1, depth = 0;
                for (; c < e; c++)
                {
                    if (T[c].Op("(")) depth++; else if (T[c].Op(")")) depth--;
                    else if (depth == 0 && T[c].K == K.Word && StartKw.Contains(T[c].S)) break;
                }
                int next = Stmt(c, e, sc, false);
                // The loop stops after a million passes in this stub, whereas SQL Server sets no
                // such limit on WHILE.
                for (int guard = 0; run && Truth(s + 1, c, sc) && guard < 1000000; guard++) Stmt(c, e, sc, true);
                return next;
            }
            if (u == "BEGIN" && !(At(s + 1).Is("TRAN") || At(s + 1).Is("TRANSACTION")))
            {
                int i = s + 1;
                // In this stub TRY and CATCH blocks run as plain blocks. An error inside TRY is
                // not caught, and a following CATCH block runs whenever it is reached. SQL Server
                // runs CATCH only after an error in TRY.
                if (At(i).Is("TRY") || At(i).Is("CATCH")) i++;
                while (true)
                {
                    i = SkipSemis(i, e);
                    if (i >= e) throw new SqlError(102, "Incorrect syntax: BEGIN without END.");
                    if (T[i].Is("END")) { i++; if (At(i).Is("TRY") || At(i).Is("CATCH")) i++; return i; }
                    i = Stmt(i, e, sc, run);
                }
            }
            int end = StmtEnd(s, e);
            if (run) Simple(s, end, sc);
            return end;
        }

        bool Truth(int s, int e, Scope sc)
        {
            if (NeedsCatalog(s, e)) RefreshCatalog();
            var ps = new List<KeyValuePair<string, object>>();
            string cond = Tr(s, e, sc, ps);
            var v = Scalar("SELECT CASE WHEN " + cond + " THEN 1 ELSE 0 END", ps);
            return v != null && Convert.ToInt64(v) == 1;
        }

        object Eval(int s, int e, Scope sc)
        {
            if (NeedsCatalog(s, e)) RefreshCatalog();
            var ps = new List<KeyValuePair<string, object>>();
            return Scalar("SELECT " + Tr(s, e, sc, ps), ps);
        }

        string TranName(int i, int e, Scope sc)
        {
            if (i < e && (T[i].Is("TRAN") || T[i].Is("TRANSACTION") || T[i].Is("WORK"))) i++;
            if (i >= e) return "";
            if (T[i].K == K.Var) return Convert.ToString(sc.V[T[i].S]);
            return T[i].S;
        }

        void Simple(int s, int e, Scope sc)
        {
            var t = T[s];
            string u = t.K == K.Word ? t.U : t.S;
            if (srv.Verbose) Console.Error.WriteLine("[{0}] {1}", Database, src.Substring(t.Pos, (e < T.Count ? T[e].Pos : src.Length) - t.Pos).Trim());
            switch (u)
            {
                case "SELECT": Select(s, e, sc); return;
                case "INSERT": case "UPDATE": case "DELETE": Dml(s, e, sc); return;
                case "DECLARE": Declare(T, s + 1, sc, true, e); return;
                case "SET": Set(s, e, sc); return;
                case "EXEC": case "EXECUTE": ExecStmt(s, e, sc); return;
                case "RETURN": throw new ReturnSignal { Value = s + 1 < e ? Eval(s + 1, e, sc) : 0L };
                case "USE": Use(T[s + 1].S, false); return;
                case "PRINT": Out.Message(false, 0, 0, Convert.ToString(Eval(s + 1, e, sc), Inv)); return;
                case "RAISERROR":
                    {
                        int c = s + 1; if (T[c].Op("(")) c++;
                        int d = 0, j = c;
                        for (; j < e; j++) { if (T[j].Op("(")) d++; else if (T[j].Op(")")) d--; if (d == 0 && T[j].Op(",")) break; }
                        // In this stub, severity, state and any format arguments after the first
                        // comma are dropped, and the message always aborts as error 50000. In SQL
                        // Server, severity 10 or lower only sends an informational message, and
                        // %-style arguments are substituted into the text.
                        throw new SqlError(50000, Convert.ToString(Eval(c, j, sc), Inv));
                    }
                case "BEGIN": BeginTran(TranName(s + 1, e, sc)); return;
                case "COMMIT": CommitTran(); return;
                case "ROLLBACK": RollbackTran(TranName(s + 1, e, sc)); return;
                case "SAVE": SaveTran(TranName(s + 1, e, sc)); return;
                case "TRUNCATE":
                    {
                        string name = ObjName(s + 2);
                        Run("DELETE FROM " + Q(name));
                        try { Run("DELETE FROM sqlite_sequence WHERE name = @n", P("@n", name)); } catch (SqliteException) { }
                        return;
                    }
                // In this stub GO is skipped as an empty statement, while SQL Server itself
                // rejects GO, which only client tools treat as a batch separator.
                case "GO": return;
                case "END": throw new SqlError(156, "Incorrect syntax near the keyword 'END'.");
                case "ELSE": throw new SqlError(156, "Incorrect syntax near the keyword 'ELSE'.");
                default:
                    if (Ddl(u, s, e, sc)) return;
                    throw new SqlError(102, string.Format("Incorrect syntax near '{0}'.", t.S));
            }
        }

        static List<KeyValuePair<string, object>> P(string n, object v)
        {
            return new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>(n, v) };
        }

        public static string Q(string name) { return "`" + name.Replace("`", "``") + "`"; }

        /// <summary>Reads a possibly qualified object name ([db].[dbo].[x], dbo.x, x) at i.</summary>
        string ObjName(int i) { int end; return ObjName(i, out end); }

        string ObjName(int i, out int end)
        {
            string name = T[i].S; end = i + 1;
            while (At(end).Op(".") && (At(end + 1).IsName)) { name = T[end + 1].S; end += 2; }
            while (At(end).Op(".") && At(end + 1).Op(".")) end++;
            return name;
        }

        static string ProcName(string s)
        {
            var parts = s.Split('.');
            return parts[parts.Length - 1].Trim('[', ']', '"');
        }

        // ---------------------------------------------------------------- DECLARE / SET
        /// <summary>DECLARE @a type [= expr], ... starting at i (after DECLARE).</summary>
        void Declare(List<Tok> toks, int i, Scope sc, bool assign, int e = -1)
        {
            var saveT = T; T = toks; if (e < 0) e = toks.Count;
            try
            {
                while (i < e && T[i].K == K.Var)
                {
                    string name = T[i].S; i++;
                    if (At(i).Is("AS")) i++;
                    int ts = i; i++;
                    if (At(i).Op("(")) i = Match(i) + 1;
                    var col = Col.Parse(name, TypeText(ts, i));
                    if (At(i).Is("OUTPUT") || At(i).Is("OUT")) i++;
                    sc.T[name] = col;
                    if (!sc.V.ContainsKey(name)) sc.V[name] = null;
                    if (At(i).Op("="))
                    {
                        int j = i + 1, d = 0;
                        for (; j < e; j++) { if (T[j].Op("(")) d++; else if (T[j].Op(")")) d--; if (d == 0 && T[j].Op(",")) break; }
                        if (assign) sc.V[name] = Eval(i + 1, j, sc);
                        i = j;
                    }
                    if (At(i).Op(",")) i++;
                }
            }
            finally { T = saveT; }
        }

        string TypeText(int s, int e)
        {
            var sb = new StringBuilder();
            for (int i = s; i < e; i++) sb.Append(T[i].S);
            return sb.ToString();
        }

        void Set(int s, int e, Scope sc)
        {
            var t = At(s + 1);
            if (t.K == K.Var)
            {
                if (At(s + 2).Op("=")) { sc.V[t.S] = Eval(s + 3, e, sc); return; }
                if (At(s + 2).Op("+=") || At(s + 2).Op("-="))
                {
                    var ps = new List<KeyValuePair<string, object>>();
                    string op = At(s + 2).S[0] == '+' && sc.V[t.S] is string ? "||" : At(s + 2).S.Substring(0, 1);
                    ps.Add(new KeyValuePair<string, object>("@cur", sc.V[t.S]));
                    sc.V[t.S] = Scalar("SELECT @cur " + op + " (" + Tr(s + 3, e, sc, ps) + ")", ps);
                    return;
                }
                throw new SqlError(102, "Incorrect syntax near SET.");
            }
            // In this stub only NOCOUNT, FMTONLY and NO_BROWSETABLE change state. Every other SET
            // option is accepted and ignored, unlike SQL Server, which applies it.
            bool on = At(e - 1).Is("ON");
            switch (t.U)
            {
                case "NOCOUNT": nocount = on; break;
                case "FMTONLY": fmtOnly = on; break;
                case "NO_BROWSETABLE": browse = on; break;
            }
        }

        // ---------------------------------------------------------------- translation to SQLite
        static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            "SELECT","FROM","WHERE","AND","OR","NOT","NULL","IS","IN","LIKE","BETWEEN","EXISTS","JOIN","INNER","LEFT","RIGHT","FULL",
            "OUTER","CROSS","ON","AS","ORDER","BY","GROUP","HAVING","ASC","DESC","DISTINCT","ALL","UNION","EXCEPT","INTERSECT",
            "INSERT","INTO","VALUES","UPDATE","SET","DELETE","CASE","WHEN","THEN","ELSE","END","DEFAULT","ESCAPE","COLLATE","NOCASE",
            "RETURNING","LIMIT","OFFSET","PRIMARY","KEY","UNIQUE","INDEX","TABLE","CREATE","DROP","ALTER","ADD","COLUMN","IF","VIEW",
            "CHECK","REFERENCES","CONSTRAINT","FOREIGN" };

        static readonly Regex IsoDate = new Regex(@"^\d{4}-\d{2}-\d{2}([T ]\d{1,2}:\d{2}(:\d{2}(\.\d+)?)?)?$");
        static readonly Regex UsDate = new Regex(@"^\d{1,2}/\d{1,2}/\d{4}( \d{1,2}:\d{2}(:\d{2})?( ?[AaPp][Mm])?)?$");

        static string Lit(string s)
        {
            if (IsoDate.IsMatch(s) || UsDate.IsMatch(s))
            {
                DateTime d;
                if (DateTime.TryParse(s, Inv, DateTimeStyles.None, out d)) s = d.ToString(DateFormat, Inv);
            }
            return "'" + s.Replace("'", "''") + "'";
        }

        string Param(Scope sc, string var, List<KeyValuePair<string, object>> ps)
        {
            if (!sc.V.ContainsKey(var)) throw new SqlError(137, string.Format("Must declare the scalar variable \"{0}\".", var));
            string name = "@p" + ps.Count;
            ps.Add(new KeyValuePair<string, object>(name, sc.V[var]));
            return name;
        }

        string Global(string g)
        {
            switch (g.ToUpperInvariant())
            {
                case "@@IDENTITY": return identity == 0 ? "NULL" : identity.ToString(Inv);
                case "@@ROWCOUNT": return rowcount.ToString(Inv);
                case "@@TRANCOUNT": return tranCount.ToString(Inv);
                // In this stub @@ERROR is always 0, while SQL Server gives the error number of the
                // last statement. @@SPID is fixed at 51 for every session, and @@FETCH_STATUS
                // always reports -1.
                case "@@ERROR": return "0";
                case "@@SPID": return "51";
                case "@@VERSION": return "'Microsoft SQL Server 2008 R2 (RTM) - 10.50.1600.1 (GARLAVEX stand-in)'";
                case "@@SERVERNAME": return "'GARLAVEXSQL'";
                case "@@FETCH_STATUS": return "-1";
            }
            throw new SqlError(137, "Unknown global " + g);
        }

        static string Affinity(string type)
        {
            var c = Col.Parse("", type);
            switch (c.Type)
            {
                case "int": case "bigint": case "smallint": case "tinyint": case "bit": return "INTEGER";
                case "decimal": case "money": case "float": case "real": return "REAL";
                case "varbinary": case "binary": case "image": return "BLOB";
            }
            return "TEXT";
        }

        bool Stringy(Tok t, Scope sc)
        {
            if (t == null) return false;
            if (t.K == K.Str) return true;
            object v;
            return t.K == K.Var && sc.V.TryGetValue(t.S, out v) && v is string;
        }

        /// <summary>Translates the T-SQL tokens [s, e) to SQLite text; variables become parameters.</summary>
        string Tr(int s, int e, Scope sc, List<KeyValuePair<string, object>> ps)
        {
            var sb = new StringBuilder();
            string limit = null;
            for (int i = s; i < e; i++)
            {
                var t = T[i];
                Tok next = i + 1 < e ? T[i + 1] : null, prev = i > s ? T[i - 1] : null;
                switch (t.K)
                {
                    case K.Str: sb.Append(Lit(t.S)); break;
                    case K.Num: sb.Append(t.S); break;
                    case K.Var: sb.Append(Param(sc, t.S, ps)); break;
                    case K.Glob: sb.Append(Global(t.S)); break;
                    case K.QId:
                        if (t.S.Equals("dbo", StringComparison.OrdinalIgnoreCase) && next != null && next.Op(".")) { i++; continue; }
                        sb.Append(Q(t.S)); break;
                    case K.Op:
                        // In this stub '+' becomes concatenation only when a literal string or a
                        // string-valued variable stands next to it. Two string columns joined by
                        // '+' reach SQLite as numeric addition, unlike SQL Server, which
                        // concatenates them.
                        if (t.S == "+" && (Stringy(prev, sc) || Stringy(next, sc))) sb.Append("||");
                        else sb.Append(t.S);
                        break;
                    case K.Word:
                        {
                            string u = t.U;
                            if (u == "DBO" && next != null && next.Op(".")) { i++; continue; }
                            if (u == "CURRENT_TIMESTAMP") { sb.Append(NowSql); break; }
                            if (u == "TOP" && prev != null && (prev.Is("SELECT") || prev.Is("DISTINCT")) && limit == null)
                            {
                                int j = i + 1;
                                if (T[j].Op("(")) { int m = Match(j); limit = Tr(j, m + 1, sc, ps); i = m; }
                                else { limit = Tr(j, j + 1, sc, ps); i = j; }
                                continue;
                            }
                            if (u == "WITH" && next != null && next.Op("(") && At(i + 2).Is("NOLOCK")) { i = Match(i + 1); continue; }
                            if (next != null && next.Op("(") && !Keywords.Contains(u)) { i = Function(i, sb, sc, ps); break; }
                            if (Keywords.Contains(u)) sb.Append(u);
                            else sb.Append(Q(t.S));
                            break;
                        }
                }
                sb.Append(' ');
            }
            if (limit != null) sb.Append(" LIMIT ").Append(limit);
            return sb.ToString();
        }

        /// <summary>Splits (a, b, c) arguments of the call whose '(' is at open.</summary>
        List<int[]> Args(int open, out int close)
        {
            close = Match(open);
            var list = new List<int[]>();
            int start = open + 1, d = 0;
            for (int i = open + 1; i < close; i++)
            {
                if (T[i].Op("(")) d++; else if (T[i].Op(")")) d--;
                else if (d == 0 && T[i].Op(",")) { list.Add(new[] { start, i }); start = i + 1; }
            }
            if (close > open + 1) list.Add(new[] { start, close });
            return list;
        }

        int Function(int i, StringBuilder sb, Scope sc, List<KeyValuePair<string, object>> ps)
        {
            string u = T[i].U;
            int close;
            var a = Args(i + 1, out close);
            Func<int, string> arg = k => Tr(a[k][0], a[k][1], sc, ps);
            Func<int, string> str = k => Convert.ToString(Eval(a[k][0], a[k][1], sc), Inv);
            switch (u)
            {
                case "ISNULL": sb.Append("ifnull(").Append(arg(0)).Append(',').Append(arg(1)).Append(')'); break;
                // In this stub LEN and DATALENGTH both give SQLite's character count. SQL Server's
                // LEN drops trailing spaces and DATALENGTH counts bytes, so the results differ for
                // padded or nvarchar values.
                case "LEN": case "DATALENGTH": sb.Append("length(").Append(arg(0)).Append(')'); break;
                // In this stub GETUTCDATE gives local time, unlike SQL Server, which returns UTC.
                case "GETDATE": case "GETUTCDATE": case "SYSDATETIME": sb.Append(NowSql); break;
                case "NEWID": sb.Append("tsql_newid()"); break;
                // In this stub both map to this session's last identity, and IDENT_CURRENT's table
                // argument is ignored. SQL Server's IDENT_CURRENT gives that table's last identity
                // from any session, and SCOPE_IDENTITY leaves out values made in other scopes such
                // as triggers.
                case "SCOPE_IDENTITY": case "IDENT_CURRENT": sb.Append(Global("@@IDENTITY")); break;
                case "OBJECT_ID": { long? id = ObjectId(str(0)); sb.Append(id.HasValue ? id.Value.ToString(Inv) : "NULL"); break; }
                case "OBJECT_NAME": sb.Append("(SELECT name FROM sysobjects WHERE id = (").Append(arg(0)).Append("))"); break;
                case "SERVERPROPERTY":
                    {
                        string p = str(0);
                        sb.Append(p.Equals("ProductVersion", StringComparison.OrdinalIgnoreCase) ? "'10.50.1600.1'" :
                            p.Equals("Edition", StringComparison.OrdinalIgnoreCase) ? "'Express Edition'" :
                            p.Equals("ProductLevel", StringComparison.OrdinalIgnoreCase) ? "'RTM'" : "NULL");
                        break;
                    }
                // In this stub DB_NAME always gives the current database and ignores any database
                // id passed to it, unlike SQL Server.
                case "DB_NAME": sb.Append(Lit(Database)); break;
                case "USER_NAME": case "CURRENT_USER": sb.Append("'dbo'"); break;
                case "SUSER_SNAME": case "SUSER_NAME": sb.Append("'sa'"); break;
                // In this stub a third start-position argument to CHARINDEX is dropped, so the
                // search always starts at the first character, unlike SQL Server.
                case "CHARINDEX": sb.Append("instr(").Append(arg(1)).Append(',').Append(arg(0)).Append(')'); break;
                case "YEAR": sb.Append("CAST(strftime('%Y',").Append(arg(0)).Append(") AS INTEGER)"); break;
                case "MONTH": sb.Append("CAST(strftime('%m',").Append(arg(0)).Append(") AS INTEGER)"); break;
                case "DAY": sb.Append("CAST(strftime('%d',").Append(arg(0)).Append(") AS INTEGER)"); break;
                case "DATEADD":
                    sb.Append("strftime('%Y-%m-%d %H:%M:%f',").Append(arg(2)).Append(",(").Append(arg(1)).Append(")||' ").Append(DatePart(T[a[0][0]].S)).Append("')");
                    break;
                case "DATEDIFF":
                    {
                        string unit = DatePart(T[a[0][0]].S);
                        // In this stub elapsed time is truncated to whole units, and year and
                        // month fall back to days. SQL Server instead counts unit boundaries
                        // crossed, so DATEDIFF(day, 23:59, 00:01 the next day) gives 1 there. Here
                        // it gives 0, since two minutes is 0.0014 days, which truncates to 0.
                        double f = unit == "hours" ? 24 : unit == "minutes" ? 1440 : unit == "seconds" ? 86400 : 1;
                        sb.Append("CAST((julianday(").Append(arg(2)).Append(")-julianday(").Append(arg(1)).Append("))*").Append(f.ToString(Inv)).Append(" AS INTEGER)");
                        break;
                    }
                case "CONVERT":
                    {
                        string type = TypeText(a[0][0], a[0][1]);
                        // In this stub CONVERT's style argument is dropped, and CONVERT and CAST
                        // reduce the target type to a SQLite affinity. As a result, a length such
                        // as varchar(5) does not truncate, and date styles give the stored text.
                        // SQL Server applies both the style and the length.
                        sb.Append("CAST(").Append(arg(1)).Append(" AS ").Append(Affinity(type)).Append(')');
                        break;
                    }
                case "CAST":
                    {
                        int asAt = -1, d = 0;
                        for (int j = i + 2; j < close; j++) { if (T[j].Op("(")) d++; else if (T[j].Op(")")) d--; else if (d == 0 && T[j].Is("AS")) asAt = j; }
                        sb.Append("CAST(").Append(Tr(i + 2, asAt, sc, ps)).Append(" AS ").Append(Affinity(TypeText(asAt + 1, close))).Append(')');
                        break;
                    }
                default:
                    sb.Append(T[i].S).Append('(').Append(Tr(i + 2, close, sc, ps)).Append(')');
                    break;
            }
            return close;
        }

        static string DatePart(string p)
        {
            switch (p.ToLowerInvariant())
            {
                case "year": case "yy": case "yyyy": return "years";
                case "month": case "mm": case "m": return "months";
                case "hour": case "hh": return "hours";
                case "minute": case "mi": case "n": return "minutes";
                case "second": case "ss": case "s": return "seconds";
            }
            return "days";
        }

        bool NeedsCatalog(int s, int e)
        {
            for (int i = s; i < e; i++)
                if (T[i].IsName)
                {
                    string n = T[i].S.ToLowerInvariant();
                    if (n == "sysobjects" || n == "syscolumns" || n == "sysindexes" || n == "sysconstraints" || n == "object_name") return true;
                }
            return false;
        }

        // ---------------------------------------------------------------- SELECT
        void Select(int s, int e, Scope sc)
        {
            if (NeedsCatalog(s, e)) RefreshCatalog();
            int i = s + 1;
            if (At(i).Is("DISTINCT") || At(i).Is("ALL")) i++;
            if (At(i).K == K.Var && At(i + 1).Op("=")) { AssignSelect(i, e, sc); return; }
            var ps = new List<KeyValuePair<string, object>>();
            string sql = Tr(s, e, sc, ps);
            var names = ItemNames(s, e);
            SendQuery(sql, ps, 0xC1, names);
        }

        /// <summary>Names of the select list items: "" for an unnamed expression, null when unknown.</summary>
        List<string> ItemNames(int s, int e)
        {
            int i = s + 1;
            if (At(i).Is("DISTINCT") || At(i).Is("ALL")) i++;
            if (At(i).Is("TOP")) { i++; if (At(i).Op("(")) i = Match(i); i++; }
            var items = new List<int[]>();
            int start = i, d = 0;
            for (; i < e; i++)
            {
                if (T[i].Op("(")) d++; else if (T[i].Op(")")) d--;
                else if (d == 0 && (T[i].Op(",") || T[i].Is("FROM") || T[i].Is("UNION") || T[i].Is("WHERE") || T[i].Is("ORDER") || T[i].Is("INTO")))
                {
                    items.Add(new[] { start, i }); start = i + 1;
                    if (!T[i].Op(",")) break;
                }
            }
            if (i >= e) items.Add(new[] { start, e });
            var names = new List<string>();
            foreach (var it in items)
            {
                int a = it[0], b = it[1];
                if (b <= a) return null;
                if (T[b - 1].Op("*")) return null;
                bool hasAs = false; d = 0;
                for (int j = a; j < b; j++) { if (T[j].Op("(")) d++; else if (T[j].Op(")")) d--; else if (d == 0 && T[j].Is("AS")) hasAs = true; }
                bool colRef = true;
                for (int j = a; j < b; j++) if (!(T[j].IsName && !Keywords.Contains(T[j].S) || T[j].Op("."))) colRef = false;
                var last = T[b - 1];
                bool alias = b - a >= 2 && last.IsName && !T[b - 2].Op(".") && !(T[b - 2].K == K.Op && T[b - 2].S != ")");
                names.Add(hasAs || colRef || alias ? null : "");
            }
            return names;
        }

        void AssignSelect(int i, int e, Scope sc)
        {
            var vars = new List<string>();
            var exprs = new StringBuilder();
            var ps = new List<KeyValuePair<string, object>>();
            int d = 0, start = i + 2, fromAt = e;
            vars.Add(T[i].S);
            for (int j = i + 2; j <= e; j++)
            {
                bool stop = j == e;
                if (!stop)
                {
                    if (T[j].Op("(")) d++; else if (T[j].Op(")")) d--;
                    else if (d == 0 && (T[j].Is("FROM") || T[j].Is("WHERE") || T[j].Is("ORDER") || T[j].Is("GROUP"))) { stop = true; fromAt = j; }
                }
                if (stop || d == 0 && T[j].Op(","))
                {
                    if (exprs.Length > 0) exprs.Append(", ");
                    exprs.Append(Tr(start, j, sc, ps));
                    if (stop) break;
                    vars.Add(T[j + 1].S); start = j + 3; j += 2;
                }
            }
            string sql = "SELECT " + exprs + " " + Tr(fromAt, e, sc, ps);
            var rows = Rows(sql, ps);
            if (rows.Count > 0)
            {
                var last = rows[rows.Count - 1];
                for (int k = 0; k < vars.Count; k++) sc.V[vars[k]] = last[k] is DBNull ? null : last[k];
            }
            rowcount = rows.Count;
            Done(0xC1, rowcount);
        }

        void Done(ushort cmd, long count)
        {
            bool proc = procDepth > 0;
            ushort st = (ushort)(0x01 | (nocount ? 0 : 0x10));
            Out.Done(proc ? (byte)0xFF : (byte)0xFD, st, cmd, count);
        }

        /// <summary>Runs a query and sends its result set.</summary>
        void SendQuery(string sql, List<KeyValuePair<string, object>> ps, ushort cmd, List<string> names)
        {
            List<Col> cols;
            var rows = Query(sql, ps, out cols);
            if (names != null && names.Count == cols.Count)
                for (int k = 0; k < cols.Count; k++) if (names[k] != null) cols[k].Name = names[k];
            Out.ColMetadata(cols);
            foreach (var r in rows)
            {
                var vals = new object[cols.Count];
                for (int k = 0; k < cols.Count; k++) vals[k] = Typed(r[k], cols[k]);
                Out.Row(cols, vals);
            }
            rowcount = rows.Count;
            Done(cmd, rowcount);
        }

        List<object[]> Query(string sql, List<KeyValuePair<string, object>> ps, out List<Col> cols)
        {
            var rows = new List<object[]>();
            cols = new List<Col>();
            using (var c = Cmd(sql, ps))
            using (var r = c.ExecuteReader())
            {
                int n = r.FieldCount;
                if (!fmtOnly)
                    while (r.Read()) { var row = new object[n]; r.GetValues(row); rows.Add(row); }
                System.Data.DataTable schema = fmtOnly || browse ? r.GetSchemaTable() : null;
                for (int k = 0; k < n; k++)
                {
                    string decl = r.GetDataTypeName(k) ?? "";
                    Col col;
                    // In this stub the INTEGER branch reports every column SQLite declares INTEGER
                    // as a non-null identity int. SQL Server flags identity only on actual
                    // identity columns.
                    if (decl.StartsWith("tsql_", StringComparison.OrdinalIgnoreCase)) col = Col.Parse(r.GetName(k), decl.Substring(5));
                    else if (decl.Equals("INTEGER", StringComparison.OrdinalIgnoreCase)) col = new Col { Name = r.GetName(k), Type = "int", Identity = true, Nullable = false };
                    else col = Infer(r.GetName(k), rows, k);
                    if (schema != null && k < schema.Rows.Count && schema.Rows[k]["AllowDBNull"] is bool) col.Nullable = (bool)schema.Rows[k]["AllowDBNull"];
                    if (col.Identity) col.Nullable = false;
                    cols.Add(col);
                }
            }
            return rows;
        }

        static Col Infer(string name, List<object[]> rows, int k)
        {
            bool big = false, dbl = false, str = false, bin = false, num = false; int len = 1;
            foreach (var r in rows)
            {
                var v = r[k];
                if (v is long) { num = true; long l = (long)v; if (l > int.MaxValue || l < int.MinValue) big = true; }
                else if (v is double) dbl = true;
                else if (v is string) { str = true; len = Math.Max(len, ((string)v).Length); }
                else if (v is byte[]) { bin = true; len = Math.Max(len, ((byte[])v).Length); }
            }
            if (str) return len > 4000 ? new Col { Name = name, Type = "ntext" } : new Col { Name = name, Type = "nvarchar", Len = 4000 };
            if (bin) return len > 8000 ? new Col { Name = name, Type = "image" } : new Col { Name = name, Type = "varbinary", Len = 8000 };
            if (dbl) return new Col { Name = name, Type = "float" };
            return new Col { Name = name, Type = big ? "bigint" : "int" };
        }

        static DateTime ParseDate(string s)
        {
            DateTime d;
            if (DateTime.TryParseExact(s, DateFormat, Inv, DateTimeStyles.None, out d)) return d;
            if (DateTime.TryParse(s, Inv, DateTimeStyles.None, out d)) return d;
            throw new SqlError(241, "Conversion failed when converting date and/or time from character string.");
        }

        /// <summary>Converts a raw SQLite value to the .NET value of the column's type.</summary>
        public static object Typed(object v, Col c)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            try
            {
                switch (c.Type)
                {
                    case "int": return Convert.ToInt32(v is double ? Math.Truncate((double)v) : v, Inv);
                    case "bigint": return Convert.ToInt64(v is double ? Math.Truncate((double)v) : v, Inv);
                    case "smallint": return Convert.ToInt16(v, Inv);
                    case "tinyint": return Convert.ToByte(v, Inv);
                    case "bit":
                        if (v is string) { var s = ((string)v).Trim(); return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase); }
                        return Convert.ToDouble(v, Inv) != 0;
                    case "decimal": case "money": return Math.Round(Convert.ToDecimal(v, Inv), c.Type == "money" ? 4 : c.Scale);
                    case "float": return Convert.ToDouble(v, Inv);
                    case "real": return Convert.ToSingle(v, Inv);
                    case "datetime": return v is string ? ParseDate((string)v) : v is DateTime ? v : DateTime.FromOADate(Convert.ToDouble(v, Inv));
                    case "uniqueidentifier": return v is byte[] ? new Guid((byte[])v) : v is Guid ? v : new Guid(Convert.ToString(v, Inv));
                    case "timestamp":
                        {
                            if (v is byte[]) return v;
                            var b = BitConverter.GetBytes(Convert.ToInt64(v, Inv)); Array.Reverse(b); return b;
                        }
                    case "varbinary": case "binary": case "image":
                        return v is byte[] ? v : Encoding.UTF8.GetBytes(Convert.ToString(v, Inv));
                    default:
                        if (v is byte[]) return Encoding.UTF8.GetString((byte[])v);
                        if (v is DateTime) return ((DateTime)v).ToString(DateFormat, Inv);
                        if (v is Guid) return ((Guid)v).ToString().ToUpperInvariant();
                        return Convert.ToString(v, Inv);
                }
            }
            catch (SqlError) { throw; }
            catch (Exception)
            {
                throw new SqlError(245, string.Format("Conversion failed when converting the value '{0}' to data type {1}.", v, c.Type));
            }
        }

        // ---------------------------------------------------------------- INSERT / UPDATE / DELETE
        void Dml(int s, int e, Scope sc)
        {
            if (NeedsCatalog(s, e)) RefreshCatalog();
            if (fmtOnly) return;
            string u = T[s].U;
            var ps = new List<KeyValuePair<string, object>>();
            if (u == "INSERT")
            {
                int i = s + 1;
                if (At(i).Is("INTO")) i++;
                int after;
                string table = ObjName(i, out after);
                string sql = "INSERT INTO " + Q(table) + " " + Tr(after, e, sc, ps);
                bool trig = HasTriggers(table);
                rowcount = Run(sql, ps);
                identity = 0; // an insert that makes no identity value leaves @@IDENTITY NULL
                if (rowcount > 0 && (trig || IdentityColumn(table) != null))
                {
                    long last = Convert.ToInt64(Scalar("SELECT last_insert_rowid()"));
                    if (IdentityColumn(table) != null) identity = last;
                    if (trig) FireTriggers(table, "INSERT", "rowid BETWEEN " + (last - rowcount + 1) + " AND " + last);
                }
                Done(0xC3, rowcount);
                return;
            }
            if (u == "DELETE")
            {
                int i = s + 1, after;
                if (At(i).Is("FROM")) i++;
                string target = ObjName(i, out after);
                string table = target;
                if (At(after).Is("FROM"))
                {
                    // DELETE x FROM t x JOIN ... : delete the rows of x the join selects
                    int w = after;
                    table = FromTable(after + 1, e, target);
                    // In this stub the join form of DELETE fires no triggers, unlike SQL Server
                    // and unlike the plain DELETE branch below.
                    rowcount = Run("DELETE FROM " + Q(table) + " WHERE rowid IN (SELECT " + Q(target) + ".rowid " + Tr(w, e, sc, ps) + ")", ps);
                }
                else
                {
                    string rest = Tr(after, e, sc, ps);
                    bool trig = HasTriggers(table);
                    if (trig) { Run("DROP TABLE IF EXISTS temp.deleted"); Run("CREATE TEMP TABLE deleted AS SELECT * FROM " + Q(table) + " " + rest, ps); }
                    rowcount = Run("DELETE FROM " + Q(table) + " " + rest, ps);
                    if (trig && rowcount > 0) FireTriggers(table, "DELETE", "0");
                }
                Done(0xC4, rowcount);
                return;
            }
            Update(s, e, sc);
        }

        /// <summary>Finds the table a name or alias stands for in a FROM list.</summary>
        string FromTable(int s, int e, string nameOrAlias)
        {
            for (int i = s; i < e; i++)
            {
                if (!T[i].IsName || Keywords.Contains(T[i].S) && T[i].K == K.Word) continue;
                if (i > s && T[i - 1].Op(".")) continue;
                int after;
                string name = ObjName(i, out after);
                if (At(after).Is("AS")) after++;
                string alias = At(after).IsName && !Keywords.Contains(At(after).S) ? At(after).S : null;
                if (name.Equals(nameOrAlias, StringComparison.OrdinalIgnoreCase) || nameOrAlias.Equals(alias, StringComparison.OrdinalIgnoreCase)) return name;
                i = after - 1;
            }
            return nameOrAlias;
        }

        void Update(int s, int e, Scope sc)
        {
            int after;
            string target = ObjName(s + 1, out after);
            if (!At(after).Is("SET")) throw new SqlError(102, "Incorrect syntax near UPDATE.");
            int set = after, from = -1, where = -1, d = 0;
            for (int i = set + 1; i < e; i++)
            {
                if (T[i].Op("(")) d++; else if (T[i].Op(")")) d--;
                else if (d == 0 && T[i].Is("FROM") && from < 0 && where < 0) from = i;
                else if (d == 0 && T[i].Is("WHERE") && where < 0) where = i;
            }
            int setEnd = from >= 0 ? from : where >= 0 ? where : e;
            var ps = new List<KeyValuePair<string, object>>();
            // assignments
            var sets = new List<string>();
            var retVars = new List<string>(); var retCols = new List<string>();
            var preVars = new List<string>(); var preExprs = new List<string>();
            int start = set + 1; d = 0;
            for (int i = set + 1; i <= setEnd; i++)
            {
                if (i < setEnd) { if (T[i].Op("(")) d++; else if (T[i].Op(")")) d--; if (d != 0 || !T[i].Op(",")) continue; }
                int a = start; start = i + 1;
                if (T[a].K == K.Var && T[a + 1].Op("="))
                {
                    if (T[a + 2].IsName && (T[a + 3].Op("=") || T[a + 3].Op(".") && T[a + 5].Op("=")))
                    {
                        int eq = T[a + 3].Op("=") ? a + 3 : a + 5;
                        string col = T[eq - 1].S;
                        sets.Add(Q(col) + " = " + Tr(eq + 1, i, sc, ps));
                        retVars.Add(T[a].S); retCols.Add(Q(col));
                    }
                    else { preVars.Add(T[a].S); preExprs.Add(Tr(a + 2, i, sc, ps)); }
                    continue;
                }
                int eq2 = a; while (eq2 < i && !T[eq2].Op("=")) eq2++;
                sets.Add(Q(T[eq2 - 1].S) + " = " + Tr(eq2 + 1, i, sc, ps));
            }
            string table = target, alias = null, fromSql = "", whereSql = where >= 0 ? Tr(where + 1, e, sc, ps) : null;
            if (from >= 0)
            {
                int fromEnd = where >= 0 ? where : e;
                var extra = new List<string>();
                fromSql = RewriteFrom(from + 1, fromEnd, target, sc, ps, out table, out alias, extra);
                if (extra.Count > 0) whereSql = string.Join(" AND ", extra.Select(x => "(" + x + ")")) + (whereSql != null ? " AND (" + whereSql + ")" : "");
            }
            string head = Q(table) + (alias != null ? " AS " + Q(alias) : "");
            string tail = (fromSql.Length > 0 ? " FROM " + fromSql : "") + (whereSql != null ? " WHERE " + whereSql : "");
            if (preVars.Count > 0)
            {
                string preFrom = from >= 0 ? Tr(from, where >= 0 ? where : e, sc, ps) : "FROM " + head;
                var rows = Rows("SELECT " + string.Join(", ", preExprs) + " " + preFrom + (where >= 0 ? " WHERE " + Tr(where + 1, e, sc, ps) : ""), ps);
                if (rows.Count > 0) for (int k = 0; k < preVars.Count; k++) sc.V[preVars[k]] = rows[rows.Count - 1][k] is DBNull ? null : rows[rows.Count - 1][k];
                rowcount = rows.Count;
            }
            if (sets.Count > 0)
            {
                string sql = "UPDATE " + head + " SET " + string.Join(", ", sets) + tail;
                bool trig = HasTriggers(table);
                if (retVars.Count > 0 || trig)
                {
                    retCols.Add("rowid");
                    var rows = Rows(sql + " RETURNING " + string.Join(", ", retCols), ps);
                    if (rows.Count > 0) for (int k = 0; k < retVars.Count; k++) sc.V[retVars[k]] = rows[rows.Count - 1][k] is DBNull ? null : rows[rows.Count - 1][k];
                    rowcount = rows.Count;
                    if (trig && rows.Count > 0) FireTriggers(table, "UPDATE", "rowid IN (" + string.Join(",", rows.Select(r => Convert.ToString(r[retVars.Count], Inv))) + ")");
                }
                else rowcount = Run(sql, ps);
            }
            Done(0xC5, rowcount);
        }

        /// <summary>
        /// T-SQL's UPDATE t ... FROM t JOIN u ON c names the target in its FROM list; SQLite's may not.
        /// Drops the target from the list, moves its join condition into the WHERE clause.
        /// </summary>
        string RewriteFrom(int s, int e, string target, Scope sc, List<KeyValuePair<string, object>> ps, out string table, out string alias, List<string> extra)
        {
            // items: [join-keyword start, name start, name end(after alias), on start, on end]
            var items = new List<int[]>();
            int i = s;
            int joinStart = s;
            while (i < e)
            {
                int nameAt = i, after;
                ObjName(i, out after);
                if (At(after).Is("AS")) after++;
                if (after < e && T[after].IsName && !Keywords.Contains(T[after].S)) after++;
                int on = -1, j = after, d = 0;
                for (; j < e; j++)
                {
                    if (T[j].Op("(")) d++; else if (T[j].Op(")")) d--;
                    else if (d == 0 && T[j].Is("ON") && on < 0) on = j;
                    else if (d == 0 && (T[j].Op(",") || T[j].Is("JOIN") || T[j].Is("INNER") || T[j].Is("LEFT") || T[j].Is("RIGHT") || T[j].Is("CROSS") || T[j].Is("FULL"))) break;
                }
                items.Add(new[] { joinStart, nameAt, after, on, j });
                joinStart = j;
                i = j;
                while (i < e && (T[i].Op(",") || T[i].Is("JOIN") || T[i].Is("INNER") || T[i].Is("LEFT") || T[i].Is("RIGHT") || T[i].Is("CROSS") || T[i].Is("FULL") || T[i].Is("OUTER"))) i++;
            }
            table = target; alias = null;
            int hit = -1;
            for (int k = 0; k < items.Count; k++)
            {
                int after;
                string name = ObjName(items[k][1], out after);
                if (At(after).Is("AS")) after++;
                string al = after < items[k][2] ? T[after].S : null;
                if (name.Equals(target, StringComparison.OrdinalIgnoreCase) || target.Equals(al, StringComparison.OrdinalIgnoreCase))
                { hit = k; table = name; alias = al; break; }
            }
            if (hit < 0) return Tr(s, e, sc, ps);
            var sb = new StringBuilder();
            bool first = true;
            for (int k = 0; k < items.Count; k++)
            {
                var it = items[k];
                if (k == hit) { if (it[3] >= 0) extra.Add(Tr(it[3] + 1, it[4], sc, ps)); continue; }
                if (first)
                {
                    sb.Append(Tr(it[1], it[2], sc, ps));
                    if (it[3] >= 0) extra.Add(Tr(it[3] + 1, it[4], sc, ps));
                    first = false;
                }
                else sb.Append(' ').Append(Tr(it[0], it[4], sc, ps));
            }
            return sb.ToString();
        }
    }
}
