/*
 * Stand-in for SQL Server's schema side: CREATE/ALTER/DROP of tables, indexes, procedures and
 * triggers on SQLite, the catalog tables the code queries (sysobjects, syscolumns, sysindexes,
 * sysconstraints, object_id()), EXEC of stored procedures kept as text, T-SQL triggers, and
 * CREATE DATABASE / BACKUP DATABASE on the database files.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;

namespace GARLAVEX.Stubs.SqlServer
{
    class Arg { public string Name; public object Value; public bool Output; public Col Type; }

    /// <summary>A column as the stand-in keeps it in SQLite.</summary>
    class ColDef
    {
        public string Name, Decl, Default;  // Decl: tsql_int, tsql_nvarchar(40), INTEGER (identity)
        public bool NotNull, Identity, Pk;
        public string Sql()
        {
            if (Identity) return Session.Q(Name) + " INTEGER PRIMARY KEY AUTOINCREMENT";
            var sb = new StringBuilder(Session.Q(Name) + " " + Decl);
            if (NotNull) sb.Append(" NOT NULL");
            if (Default != null) sb.Append(" DEFAULT ").Append(Default);
            var c = Col.Parse("", Decl.Substring(5));
            // COLLATE clauses in the DDL are dropped, and string and uniqueidentifier columns get
            // SQLite's NOCASE instead. NOCASE folds only ASCII letters, while SQL Server's
            // case-insensitive collations also fold accented and other letters.
            if (c.IsString || c.Type == "uniqueidentifier") sb.Append(" COLLATE NOCASE");
            return sb.ToString();
        }
    }

    partial class Session
    {
        static long Hash(string s)
        {
            uint h = 2166136261;
            foreach (char ch in s.ToLowerInvariant()) { h ^= ch; h *= 16777619; }
            // Object ids come from a case-insensitive hash of the name, kept in 30 bits with 0x100
            // set so they are never zero. A name therefore gets the same id in every database and
            // after a drop and re-create, whereas SQL Server assigns its own ids.
            return (h & 0x3FFFFFFF) | 0x100;
        }

        static string Unquote(string name)
        {
            var parts = name.Split('.');
            return parts[parts.Length - 1].Trim().Trim('[', ']', '"');
        }

        bool TableExists(string name)
        {
            return Scalar("SELECT 1 FROM sqlite_master WHERE type IN ('table','view') AND name = @n COLLATE NOCASE", P("@n", name)) != null;
        }

        long? ObjectId(string name)
        {
            if (name == null) return null;
            name = Unquote(name);
            // Only the last part of a dotted name is looked up, and only tables, views, procedures
            // and triggers resolve. SQL Server's object_id also uses the database and schema parts
            // and finds constraints such as defaults and keys; here those give null.
            if (TableExists(name) || Scalar("SELECT 1 FROM __procs WHERE name = @n", P("@n", name)) != null) return Hash(name);
            return null;
        }

        List<ColDef> Columns(string table)
        {
            var list = new List<ColDef>();
            foreach (var r in Rows("PRAGMA table_info(" + Q(table) + ")"))
            {
                string decl = Convert.ToString(r[2]);
                bool pk = Convert.ToInt64(r[5]) > 0;
                list.Add(new ColDef
                {
                    Name = (string)r[1], Decl = decl, NotNull = Convert.ToInt64(r[3]) != 0,
                    Default = r[4] is DBNull ? null : (string)r[4], Pk = pk,
                    Identity = pk && decl.Equals("INTEGER", StringComparison.OrdinalIgnoreCase)
                });
            }
            return list;
        }

        string IdentityColumn(string table)
        {
            var c = Columns(table).FirstOrDefault(x => x.Identity);
            return c == null ? null : c.Name;
        }

        static int TypeId(string decl)
        {
            if (decl.Equals("INTEGER", StringComparison.OrdinalIgnoreCase)) return 56;
            switch (Col.Parse("", decl.StartsWith("tsql_") ? decl.Substring(5) : decl).Type)
            {
                case "int": return 56; case "bigint": return 127; case "smallint": return 52; case "tinyint": return 48;
                case "bit": return 104; case "decimal": return 106; case "money": return 60; case "float": return 62;
                case "real": return 59; case "datetime": return 61; case "nvarchar": return 231; case "varchar": return 167;
                case "nchar": return 239; case "char": return 175; case "ntext": return 99; case "text": return 35;
                case "uniqueidentifier": return 36; case "varbinary": return 165; case "binary": return 173;
                case "image": return 34; case "timestamp": return 189;
            }
            return 0;
        }

        /// <summary>Fills the session's temporary sysobjects, syscolumns, sysindexes and sysconstraints.</summary>
        void RefreshCatalog()
        {
            Run("DROP TABLE IF EXISTS temp.sysobjects"); Run("DROP TABLE IF EXISTS temp.syscolumns");
            Run("DROP TABLE IF EXISTS temp.sysindexes"); Run("DROP TABLE IF EXISTS temp.sysconstraints");
            Run("CREATE TEMP TABLE sysobjects(id INTEGER, name TEXT COLLATE NOCASE, xtype TEXT COLLATE NOCASE, type TEXT COLLATE NOCASE, parent_obj INTEGER, uid INTEGER, crdate TEXT)");
            Run("CREATE TEMP TABLE syscolumns(id INTEGER, name TEXT COLLATE NOCASE, colid INTEGER, xtype INTEGER, length INTEGER, prec INTEGER, scale INTEGER, isnullable INTEGER, cdefault INTEGER)");
            Run("CREATE TEMP TABLE sysindexes(id INTEGER, name TEXT COLLATE NOCASE, indid INTEGER)");
            Run("CREATE TEMP TABLE sysconstraints(constid INTEGER, id INTEGER, colid INTEGER, status INTEGER)");
            // Every row gets uid 1 and the same fixed crdate, where SQL Server records the owner
            // and the real creation time.
            const string obj = "INSERT INTO temp.sysobjects VALUES(@id, @n, @x, @x, @p, 1, '2010-01-01 00:00:00.000')";
            foreach (var t in Rows("SELECT name, type FROM main.sqlite_master WHERE type IN ('table','view') AND name NOT LIKE 'sqlite%' AND name NOT LIKE '\\_\\_%' ESCAPE '\\'"))
            {
                string table = (string)t[0];
                long id = Hash(table);
                Run(obj, Ps("@id", id, "@n", table, "@x", (string)t[1] == "view" ? "V" : "U", "@p", 0L));
                int colid = 0;
                foreach (var c in Columns(table))
                {
                    colid++;
                    var col = c.Identity ? new Col { Type = "int" } : Col.Parse("", c.Decl.StartsWith("tsql_") ? c.Decl.Substring(5) : "int");
                    long len = col.Type.StartsWith("n") && col.IsString ? col.Len * 2 : col.Len;
                    // Default constraints always appear as DF_ plus the table and column names. A
                    // CONSTRAINT name written in the DDL is skipped by ColumnDef, whereas SQL
                    // Server keeps that name and generates a name with a suffix when none is
                    // given.
                    long dfid = c.Default != null ? Hash("DF_" + table + "_" + c.Name) : 0;
                    Run("INSERT INTO temp.syscolumns VALUES(@id,@n,@c,@x,@l,@p,@s,@nn,@d)", Ps("@id", id, "@n", c.Name, "@c", (long)colid, "@x", (long)TypeId(c.Decl),
                        "@l", len, "@p", (long)col.Prec, "@s", (long)col.Scale, "@nn", c.NotNull ? 0L : 1L, "@d", dfid));
                    if (c.Default != null)
                    {
                        Run(obj, Ps("@id", dfid, "@n", "DF_" + table + "_" + c.Name, "@x", "D", "@p", id));
                        Run("INSERT INTO temp.sysconstraints VALUES(@k, @id, @c, 0)", Ps("@k", dfid, "@id", id, "@c", (long)colid));
                    }
                }
                // Index rows are numbered from indid 2, and no row with indid 0 or 1 is written
                // for the table itself, unlike SQL Server. Names made by CREATE INDEX lose the
                // table prefix before the $, while indexes SQLite makes for keys keep SQLite's own
                // names.
                long indid = 1;
                foreach (var ix in Rows("SELECT name FROM main.sqlite_master WHERE type = 'index' AND tbl_name = @t", P("@t", table)))
                {
                    string n = (string)ix[0];
                    int dollar = n.IndexOf('$');
                    Run("INSERT INTO temp.sysindexes VALUES(@id, @n, @i)", Ps("@id", id, "@n", dollar >= 0 ? n.Substring(dollar + 1) : n, "@i", ++indid));
                }
            }
            foreach (var p in Rows("SELECT name, type, tbl FROM __procs"))
                Run(obj, Ps("@id", Hash((string)p[0]), "@n", p[0], "@x", p[1], "@p", p[2] is DBNull ? 0L : Hash((string)p[2])));
        }

        static List<KeyValuePair<string, object>> Ps(params object[] kv)
        {
            var l = new List<KeyValuePair<string, object>>();
            for (int i = 0; i < kv.Length; i += 2) l.Add(new KeyValuePair<string, object>((string)kv[i], kv[i + 1]));
            return l;
        }

        // ---------------------------------------------------------------- DDL
        bool Ddl(string u, int s, int e, Scope sc)
        {
            if (u == "CREATE" || u == "ALTER")
            {
                int i = s + 1;
                bool unique = false;
                if (At(i).Is("UNIQUE")) { unique = true; i++; }
                // CLUSTERED and NONCLUSTERED are accepted but have no effect here.
                if (At(i).Is("CLUSTERED") || At(i).Is("NONCLUSTERED")) i++;
                string what = At(i).U;
                switch (what)
                {
                    case "TABLE": if (u == "CREATE") CreateTable(i + 1, e, sc); else AlterTable(i + 1, e, sc); return true;
                    case "INDEX": CreateIndex(i + 1, e, unique); return true;
                    case "PROC": case "PROCEDURE": case "TRIGGER": StoreModule(u, what == "TRIGGER" ? "TR" : "P", i + 1); return true;
                    case "VIEW":
                        {
                            int after; string name = ObjName(i + 1, out after);
                            if (u == "ALTER") Run("DROP VIEW IF EXISTS " + Q(name));
                            var ps = new List<KeyValuePair<string, object>>();
                            Run("CREATE VIEW " + Q(name) + " AS " + Tr(after + 1, e, sc, ps), ps);
                            return true;
                        }
                    case "DATABASE":
                        {
                            string db = T[i + 1].S;
                            if (File.Exists(srv.DbPath(db))) throw new SqlError(1801, string.Format("Database '{0}' already exists. Choose a different database name.", db));
                            using (var c = new SqliteConnection("Data Source=" + srv.DbPath(db) + ";Version=3;")) { c.Open(); }
                            var other = new Session(srv); other.Use(db, true); other.Close();
                            return true;
                        }
                }
                return false;
            }
            if (u == "DROP")
            {
                string what = At(s + 1).U;
                int i = s + 2;
                bool ifExists = false;
                if (At(i).Is("IF") && At(i + 1).Is("EXISTS")) { ifExists = true; i += 2; }
                while (i < e)
                {
                    int after;
                    string name = ObjName(i, out after);
                    switch (what)
                    {
                        case "TABLE":
                            if (!TableExists(name)) { if (ifExists) break; throw new SqlError(3701, string.Format("Cannot drop the table '{0}', because it does not exist or you do not have permission.", name)); }
                            Run("DROP TABLE " + Q(name));
                            Run("DELETE FROM __procs WHERE tbl = @t", P("@t", name));
                            break;
                        case "VIEW": Run("DROP VIEW " + (ifExists ? "IF EXISTS " : "") + Q(name)); break;
                        case "INDEX":
                            {
                                // DROP INDEX t.i  or  DROP INDEX i ON t
                                string table = T[i].S;
                                if (At(after).Is("ON")) { table = ObjName(after + 1, out after); name = T[i].S; }
                                Run("DROP INDEX " + (ifExists ? "IF EXISTS " : "") + Q(table + "$" + name));
                                break;
                            }
                        case "PROC": case "PROCEDURE": case "TRIGGER":
                            if (Run("DELETE FROM __procs WHERE name = @n", P("@n", name)) == 0 && !ifExists)
                                throw new SqlError(3701, string.Format("Cannot drop the {0} '{1}', because it does not exist or you do not have permission.", what.ToLowerInvariant(), name));
                            break;
                        case "DATABASE":
                            // Only the calling session's own database is refused. SQL Server also
                            // refuses while any other connection uses the database, but no other
                            // session is checked here.
                            if (name.Equals(Database, StringComparison.OrdinalIgnoreCase)) throw new SqlError(3702, "Cannot drop database because it is currently in use.");
                            File.Delete(srv.DbPath(name)); break;
                        default: return false;
                    }
                    i = after;
                    if (At(i).Op(",")) i++; else break;
                }
                return true;
            }
            if (u == "BACKUP")
            {
                int i = s + 1;
                while (i < e && !T[i].Op("=")) i++;
                if (i >= e) throw new SqlError(102, "Incorrect syntax near BACKUP.");
                string path = Convert.ToString(Eval(i + 1, i + 2, sc), CultureInfo.InvariantCulture);
                path = srv.MapPath(path);
                string db = T[s + 2].S;
                // Unlike SQL Server, only the database in use can be backed up. The result is a
                // SQLite copy made by VACUUM INTO, not a SQL Server backup set. The success
                // message also lacks the page count and timing that SQL Server adds.
                if (!db.Equals(Database, StringComparison.OrdinalIgnoreCase)) throw new SqlError(3013, "BACKUP DATABASE can back up only the current database here.");
                string dir = Path.GetDirectoryName(Path.GetFullPath(path));
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                if (File.Exists(path)) File.Delete(path);
                Run("VACUUM INTO @p", P("@p", path));
                Out.Message(false, 3014, 0, "BACKUP DATABASE successfully processed.");
                return true;
            }
            return false;
        }

        string TypeDecl(int s, int e)
        {
            var c = Col.Parse("", TypeText(s, e));
            switch (c.Type)
            {
                case "decimal": return "tsql_decimal(" + c.Prec + "," + c.Scale + ")";
                case "nvarchar": case "varchar": case "nchar": case "char": case "varbinary": case "binary":
                    return "tsql_" + c.Type + "(" + c.Len + ")";
            }
            return "tsql_" + c.Type;
        }

        /// <summary>Parses one column definition [s, e).</summary>
        ColDef ColumnDef(int s, int e, Scope sc, out bool pk, out bool unique)
        {
            var d = new ColDef { Name = T[s].S };
            pk = unique = false;
            int i = s + 1, ts = i; i++;
            if (At(i).Op("(")) i = Match(i) + 1;
            d.Decl = TypeDecl(ts, i);
            if (d.Decl == "tsql_timestamp") { d.NotNull = true; d.Default = "(0)"; }
            while (i < e)
            {
                var t = T[i];
                // The seed and increment of IDENTITY(seed, increment) are skipped, so numbering
                // follows SQLite AUTOINCREMENT from 1 in steps of 1, whereas SQL Server honours
                // both values.
                if (t.Is("IDENTITY")) { d.Identity = true; i++; if (At(i).Op("(")) i = Match(i) + 1; }
                else if (t.Is("NOT") && At(i + 1).Is("NULL")) { d.NotNull = true; i += 2; }
                else if (t.Is("NOT") && At(i + 1).Is("FOR")) i += 3;
                else if (t.Is("NULL")) i++;
                else if (t.Is("CONSTRAINT")) i += 2;
                else if (t.Is("DEFAULT"))
                {
                    i++;
                    int j = At(i).Op("(") ? Match(i) + 1 : At(i).Op("-") ? i + 2 : i + 1;
                    d.Default = "(" + Tr(i, j, sc, new List<KeyValuePair<string, object>>()) + ")";
                    i = j;
                }
                else if (t.Is("PRIMARY")) { pk = true; i += 2; }
                else if (t.Is("UNIQUE")) { unique = true; i++; }
                else if (t.Is("COLLATE")) i += 2;
                else if (t.Op("(")) i = Match(i) + 1;
                else i++;
            }
            return d;
        }

        List<int[]> Items(int open, int close)
        {
            var list = new List<int[]>();
            int start = open + 1, d = 0;
            for (int i = open + 1; i < close; i++)
            {
                if (T[i].Op("(")) d++; else if (T[i].Op(")")) d--;
                else if (d == 0 && T[i].Op(",")) { list.Add(new[] { start, i }); start = i + 1; }
            }
            list.Add(new[] { start, close });
            return list;
        }

        List<string> NameList(int open)
        {
            var names = new List<string>();
            int close = Match(open);
            for (int i = open + 1; i < close; i++) if (T[i].IsName && !T[i].Is("ASC") && !T[i].Is("DESC")) names.Add(T[i].S);
            return names;
        }

        void CreateTable(int i, int e, Scope sc)
        {
            int open;
            string name = ObjName(i, out open);
            if (TableExists(name)) throw new SqlError(2714, string.Format("There is already an object named '{0}' in the database.", name));
            int close = Match(open);
            var cols = new List<ColDef>();
            var extra = new List<string>();
            foreach (var it in Items(open, close))
            {
                int a = it[0];
                if (a >= it[1]) continue;
                if (T[a].Is("CONSTRAINT")) a += 2;
                if (T[a].Is("PRIMARY") || T[a].Is("UNIQUE"))
                {
                    int p = a + 1; while (!T[p].Op("(")) p++;
                    var names = NameList(p);
                    if (T[a].Is("PRIMARY") && names.Count == 1 && cols.Any(c => c.Identity && c.Name.Equals(names[0], StringComparison.OrdinalIgnoreCase))) continue;
                    extra.Add((T[a].Is("PRIMARY") && !cols.Any(c => c.Identity) ? "PRIMARY KEY (" : "UNIQUE (") + string.Join(",", names.Select(Q)) + ")");
                    continue;
                }
                // FOREIGN KEY, CHECK and inline INDEX items are dropped, so none of them is
                // enforced or created, unlike in SQL Server.
                if (T[a].Is("FOREIGN") || T[a].Is("CHECK") || T[a].Is("INDEX")) continue;
                bool pk, uq;
                var d = ColumnDef(a, it[1], sc, out pk, out uq);
                if (pk && !d.Identity) extra.Add("PRIMARY KEY (" + Q(d.Name) + ")");
                if (uq) extra.Add("UNIQUE (" + Q(d.Name) + ")");
                cols.Add(d);
            }
            // SQLite allows one primary key, and an identity column already is it. Any other
            // primary key therefore becomes a UNIQUE constraint, where SQL Server would keep it as
            // the primary key.
            if (cols.Any(c => c.Identity)) extra = extra.Select(x => x.StartsWith("PRIMARY") ? "UNIQUE" + x.Substring(11) : x).ToList();
            MakeTable(name, cols, extra);
        }

        void MakeTable(string name, List<ColDef> cols, List<string> extra)
        {
            Run("CREATE TABLE " + Q(name) + " (" + string.Join(", ", cols.Select(c => c.Sql()).Concat(extra)) + ")");
            foreach (var c in cols.Where(c => c.Decl == "tsql_timestamp"))
            {
                // SQL Server fills a timestamp column from a database-wide counter on every insert and update
                foreach (string ev in new[] { "INSERT", "UPDATE" })
                    Run(string.Format("CREATE TRIGGER {0} AFTER {1} ON {2} BEGIN INSERT INTO __dbts SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM __dbts); UPDATE __dbts SET v = v + 1; UPDATE {2} SET {3} = (SELECT v FROM __dbts) WHERE rowid = NEW.rowid; END",
                        Q("__ts_" + name + "_" + ev), ev, Q(name), Q(c.Name)));
            }
        }

        void CreateIndex(int i, int e, bool unique)
        {
            string name = T[i].S;
            int after;
            string table = ObjName(i + 2, out after);
            var names = NameList(after);
            Run("CREATE " + (unique ? "UNIQUE " : "") + "INDEX " + Q(table + "$" + name) + " ON " + Q(table) + " (" + string.Join(",", names.Select(Q)) + ")");
        }

        void AlterTable(int i, int e, Scope sc)
        {
            int after;
            string table = ObjName(i, out after);
            if (!TableExists(table)) throw new SqlError(4902, string.Format("Cannot find the object \"{0}\" because it does not exist or you do not have permissions.", table));
            var cols = Columns(table);
            int a = after;
            string act = At(a).U;
            if (act == "ADD")
            {
                a++;
                if (At(a).Is("CONSTRAINT"))
                {
                    string cname = T[a + 1].S; a += 2;
                    if (At(a).Is("DEFAULT"))
                    {
                        int j = At(a + 1).Op("(") ? Match(a + 1) + 1 : a + 2;
                        string def = "(" + Tr(a + 1, j, sc, new List<KeyValuePair<string, object>>()) + ")";
                        string col = T[j + 1].S;
                        var c = cols.FirstOrDefault(x => x.Name.Equals(col, StringComparison.OrdinalIgnoreCase));
                        if (c == null) throw new SqlError(1752, "Column '" + col + "' in table '" + table + "' is invalid for creating a default constraint.");
                        c.Default = def;
                        RebuildKeep(table, cols);
                        return;
                    }
                    if (At(a).Is("PRIMARY") || At(a).Is("UNIQUE"))
                    {
                        int p = a; while (!T[p].Op("(")) p++;
                        // An added primary key or unique constraint becomes a unique index named
                        // table$constraint. Nullable key columns are accepted, whereas SQL Server
                        // rejects a primary key on them.
                        Run("CREATE UNIQUE INDEX " + Q(table + "$" + cname) + " ON " + Q(table) + " (" + string.Join(",", NameList(p).Select(Q)) + ")");
                        return;
                    }
                    // Any other added constraint, such as FOREIGN KEY or CHECK, is accepted and
                    // ignored.
                    return;
                }
                if (At(a).Is("COLUMN")) a++;
                int d = 0, start = a;
                for (int j = a; j <= e; j++)
                {
                    if (j < e) { if (T[j].Op("(")) d++; else if (T[j].Op(")")) d--; if (d != 0 || !T[j].Op(",")) continue; }
                    bool pk, uq;
                    var c = ColumnDef(start, j, sc, out pk, out uq);
                    if (cols.Any(x => x.Name.Equals(c.Name, StringComparison.OrdinalIgnoreCase)))
                        throw new SqlError(2705, string.Format("Column names in each table must be unique. Column name '{0}' in table '{1}' is specified more than once.", c.Name, table));
                    if (c.NotNull && c.Default == null && !c.Identity && Convert.ToInt64(Scalar("SELECT count(*) FROM " + Q(table))) > 0)
                        throw new SqlError(4901, "ALTER TABLE only allows columns to be added that can contain nulls, or have a DEFAULT definition specified.");
                    cols.Add(c);
                    start = j + 1;
                }
                RebuildKeep(table, cols);
                return;
            }
            if (act == "ALTER" && At(a + 1).Is("COLUMN"))
            {
                string col = T[a + 2].S;
                var c = cols.FirstOrDefault(x => x.Name.Equals(col, StringComparison.OrdinalIgnoreCase));
                if (c == null) throw new SqlError(4924, string.Format("ALTER TABLE ALTER COLUMN failed because column '{0}' does not exist in table '{1}'.", col, table));
                int ts = a + 3, te = ts + 1;
                if (At(te).Op("(")) te = Match(te) + 1;
                if (!c.Identity) c.Decl = TypeDecl(ts, te);
                c.NotNull = At(te).Is("NOT");
                RebuildKeep(table, cols);
                return;
            }
            if (act == "DROP")
            {
                a++;
                bool constraint = At(a).Is("CONSTRAINT");
                if (At(a).Is("COLUMN") || constraint) a++;
                while (a < e)
                {
                    string name = T[a].S;
                    if (constraint)
                    {
                        var c = cols.FirstOrDefault(x => x.Default != null && ("DF_" + table + "_" + x.Name).Equals(name, StringComparison.OrdinalIgnoreCase));
                        if (c != null) c.Default = null;
                        else Run("DROP INDEX IF EXISTS " + Q(table + "$" + name));
                    }
                    else
                    {
                        int n = cols.RemoveAll(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                        if (n == 0) throw new SqlError(4924, string.Format("ALTER TABLE DROP COLUMN failed because column '{0}' does not exist in table '{1}'.", name, table));
                    }
                    a++;
                    if (At(a).Op(",")) a++; else break;
                }
                RebuildKeep(table, cols);
                return;
            }
            throw new SqlError(102, "Incorrect syntax near ALTER TABLE.");
        }

        /// <summary>Recreates the table with the given columns and copies the rows over.</summary>
        void RebuildKeep(string table, List<ColDef> cols)
        {
            var old = Columns(table);
            var indexes = Rows("SELECT sql FROM sqlite_master WHERE type = 'index' AND tbl_name = @t AND sql IS NOT NULL", P("@t", table)).Select(r => (string)r[0]).ToList();
            string tmp = "__old_" + table;
            Run("DROP TABLE IF EXISTS " + Q(tmp));
            Run("ALTER TABLE " + Q(table) + " RENAME TO " + Q(tmp));
            foreach (var tr in Rows("SELECT name FROM sqlite_master WHERE type = 'trigger' AND tbl_name = @t", P("@t", tmp))) Run("DROP TRIGGER " + Q((string)tr[0]));
            MakeTable(table, cols, new List<string>());
            var common = cols.Where(c => old.Any(o => o.Name.Equals(c.Name, StringComparison.OrdinalIgnoreCase))).ToList();
            var targets = common.Select(c => Q(c.Name)).ToList();
            var sources = common.Select(c => c.NotNull && c.Default != null ? "ifnull(" + Q(c.Name) + "," + c.Default + ")" : Q(c.Name)).ToList();
            if (common.Count > 0) Run("INSERT INTO " + Q(table) + " (" + string.Join(",", targets) + ") SELECT " + string.Join(",", sources) + " FROM " + Q(tmp));
            Run("DROP TABLE " + Q(tmp));
            // An index that names a removed column can no longer be created and is left out
            // without error. SQL Server instead refuses to drop a column an index depends on.
            foreach (var ix in indexes) { try { Run(ix); } catch (SqliteException) { } }
        }

        // ---------------------------------------------------------------- procedures and triggers
        void StoreModule(string verb, string type, int i)
        {
            int after;
            string name = ObjName(i, out after);
            string table = type == "TR" ? ObjName(after + 1) : null;
            string text = src.Substring(T[i - 2].Pos);
            if (T[i - 2].Is("ALTER")) text = "CREATE" + text.Substring(5);
            bool exists = Scalar("SELECT 1 FROM __procs WHERE name = @n", P("@n", name)) != null;
            if (verb == "CREATE" && exists) throw new SqlError(2714, string.Format("There is already an object named '{0}' in the database.", name));
            if (verb == "ALTER" && !exists) throw new SqlError(208, string.Format("Invalid object name '{0}'.", name));
            Run("INSERT OR REPLACE INTO __procs(name, type, tbl, body) VALUES(@n, @t, @b, @x)", Ps("@n", name, "@t", type, "@b", table, "@x", text));
        }

        /// <summary>Runs a stored procedure kept as text; returns its return status.</summary>
        int RunProc(string name, List<Arg> args)
        {
            var body = Scalar("SELECT body FROM __procs WHERE name = @n AND type = 'P'", P("@n", name)) as string;
            if (body == null) throw new SqlError(2812, string.Format("Could not find stored procedure '{0}'.", name));
            var saveT = T; var saveSrc = src;
            T = Lexer.Lex(body); src = body;
            var sc = new Scope();
            var declared = new List<string>();
            int bodyStart;
            try
            {
                int i = 0;
                while (!T[i].Is("PROC") && !T[i].Is("PROCEDURE")) i++;
                ObjName(i + 1, out i);
                bool paren = At(i).Op("(");
                if (paren) i++;
                var outs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                while (At(i).K == K.Var)
                {
                    string pn = T[i].S; i++;
                    if (At(i).Is("AS")) i++;
                    int ts = i; i++;
                    if (At(i).Op("(")) i = Match(i) + 1;
                    sc.T[pn] = Col.Parse(pn, TypeText(ts, i));
                    object def = null; bool hasDef = false;
                    if (At(i).Op("=")) { hasDef = true; int j = i + 1; if (At(j).Op("-")) j++; def = Eval(i + 1, j + 1, sc); i = j + 1; }
                    if (At(i).Is("OUTPUT") || At(i).Is("OUT")) { outs.Add(pn); i++; }
                    if (At(i).Is("READONLY")) i++;
                    int pos = declared.Count;
                    declared.Add(pn);
                    var arg = args.FirstOrDefault(a => pn.Equals(a.Name, StringComparison.OrdinalIgnoreCase))
                        ?? (pos < args.Count && string.IsNullOrEmpty(args[pos].Name) ? args[pos] : null);
                    if (arg == null && !hasDef) throw new SqlError(201, string.Format("Procedure or function '{0}' expects parameter '{1}', which was not supplied.", name, pn));
                    sc.V[pn] = arg != null && !(arg.Value is Default) ? (arg.Value is DBNull ? null : arg.Value) : def;
                    if (At(i).Op(",")) i++;
                }
                if (paren && At(i).Op(")")) i++;
                while (!T[i].Is("AS")) i++;
                bodyStart = i + 1;
                int status = 0;
                procDepth++;
                try
                {
                    while (i < T.Count && bodyStart < T.Count) { bodyStart = Stmt(bodyStart, T.Count, sc, true); }
                }
                catch (ReturnSignal r) { status = r.Value == null ? 0 : Convert.ToInt32(r.Value, CultureInfo.InvariantCulture); }
                finally { procDepth--; }
                foreach (var a in args)
                {
                    if (!a.Output) continue;
                    string pn = !string.IsNullOrEmpty(a.Name) ? a.Name : args.IndexOf(a) < declared.Count ? declared[args.IndexOf(a)] : null;
                    if (pn != null && sc.V.ContainsKey(pn)) { a.Value = sc.V[pn]; if (a.Type == null) a.Type = sc.T[pn]; }
                }
                return status;
            }
            finally { T = saveT; src = saveSrc; }
        }

        class Default { }

        /// <summary>EXEC proc args | EXEC (@sql) | EXEC sp_executesql ...</summary>
        void ExecStmt(int s, int e, Scope sc)
        {
            int i = s + 1;
            if (At(i).Op("("))
            {
                int close = Match(i);
                string sql = Convert.ToString(Eval(i + 1, close, sc), CultureInfo.InvariantCulture);
                Exec(sql, new Scope());
                return;
            }
            string retVar = null;
            if (At(i).K == K.Var && At(i + 1).Op("=")) { retVar = T[i].S; i += 2; }
            int after;
            string name = ObjName(i, out after);
            var args = new List<Arg>();
            var outVars = new Dictionary<Arg, string>();
            i = after;
            while (i < e)
            {
                var a = new Arg();
                if (T[i].K == K.Var && At(i + 1).Op("=")) { a.Name = T[i].S; i += 2; }
                int j = i, d = 0;
                for (; j < e; j++) { if (T[j].Op("(")) d++; else if (T[j].Op(")")) d--; if (d == 0 && (T[j].Op(",") || T[j].Is("OUTPUT") || T[j].Is("OUT"))) break; }
                if (T[i].Is("DEFAULT")) a.Value = new Default();
                else a.Value = Eval(i, j, sc);
                if (j < e && (T[j].Is("OUTPUT") || T[j].Is("OUT"))) { a.Output = true; if (T[i].K == K.Var) outVars[a] = T[i].S; j++; }
                args.Add(a);
                i = j;
                if (At(i).Op(",")) i++;
            }
            if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                var inner = new Scope();
                if (args.Count > 1) Declare(Lexer.Lex("DECLARE " + args[1].Value), 1, inner, false);
                for (int k = 2; k < args.Count; k++) if (args[k].Name != null) inner.V[args[k].Name] = args[k].Value;
                Exec(Convert.ToString(args[0].Value), inner);
                foreach (var kv in outVars) sc.V[kv.Value] = inner.V[kv.Key.Name];
                return;
            }
            int status = RunProc(name, args);
            foreach (var kv in outVars) sc.V[kv.Value] = kv.Key.Value;
            if (retVar != null) sc.V[retVar] = (long)status;
        }

        bool HasTriggers(string table)
        {
            // Beyond 16 nested procedure or trigger levels, triggers are simply not fired. SQL
            // Server allows 32 levels and stops the statement with an error when that is exceeded.
            return procDepth < 16 && Scalar("SELECT 1 FROM __procs WHERE type = 'TR' AND tbl = @t", P("@t", table)) != null;
        }

        /// <summary>
        /// Runs the T-SQL triggers of a table for one event. inserted holds the rows the filter picks
        /// (after the change); deleted was filled by the caller for DELETE, and is a copy of inserted
        /// for UPDATE (the values before an update are not kept).
        /// </summary>
        void FireTriggers(string table, string ev, string filter)
        {
            var triggers = Rows("SELECT name, body FROM __procs WHERE type = 'TR' AND tbl = @t", P("@t", table));
            Run("DROP TABLE IF EXISTS temp.inserted");
            Run("CREATE TEMP TABLE inserted AS SELECT * FROM " + Q(table) + " WHERE " + filter);
            if (ev != "DELETE") { Run("DROP TABLE IF EXISTS temp.deleted"); Run("CREATE TEMP TABLE deleted AS SELECT * FROM temp.inserted WHERE " + (ev == "UPDATE" ? "1" : "0")); }
            foreach (var tr in triggers)
            {
                var body = (string)tr[1];
                var toks = Lexer.Lex(body);
                int i = 0;
                while (i < toks.Count && !(toks[i].Is("FOR") || toks[i].Is("AFTER") || toks[i].Is("OF"))) i++;
                bool fires = false;
                // The event list is read after FOR, AFTER or OF. An INSTEAD OF trigger is
                // therefore found through OF and runs after the change like an AFTER trigger,
                // while SQL Server runs it in place of the change.
                for (i++; i < toks.Count && !toks[i].Is("AS"); i++) if (toks[i].Is(ev)) fires = true;
                if (!fires || i >= toks.Count) continue;
                long keepIdentity = identity, keepCount = rowcount;
                procDepth++;
                try { Exec(body.Substring(toks[i].Pos + 2), new Scope()); }
                catch (ReturnSignal) { }
                finally { procDepth--; identity = keepIdentity; rowcount = keepCount; }
            }
        }
    }
}
