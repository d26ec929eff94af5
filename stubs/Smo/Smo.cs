/*
 * Stands in for SQL Server Management Objects (Microsoft.SqlServer.Management.Smo): only the
 * types and members DB/DBTrigger.cs and DB/DBAssembly.cs call. Objects are looked up by name and
 * act by sending plain T-SQL through the ServerConnection: catalog queries for Contains and
 * dependency discovery, CREATE/DROP TRIGGER, DROP PROCEDURE, CREATE/DROP ASSEMBLY.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.Smo
{
    public enum ImplementationType { TransactSql, SqlClr }

    public enum DependencyType { Children }

    /// <summary>A named object; Owner is the database its statements run in.</summary>
    public class SqlSmoObject
    {
        internal Database Owner;

        internal SqlSmoObject() { }

        public string Name { get; set; }

        internal static string Quote(string name)
        {
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }
    }

    /// <summary>The address of an object found by the Scripter; Server.GetSmoObject resolves it.</summary>
    public sealed class Urn
    {
        internal readonly SqlSmoObject Target;
        internal Urn(SqlSmoObject target) { Target = target; }
    }

    public class Server : SqlSmoObject
    {
        internal readonly ServerConnection Connection;

        public Server(ServerConnection serverConnection)
        {
            Connection = serverConnection;
        }

        public DatabaseCollection Databases { get { return new DatabaseCollection(this); } }

        public SqlSmoObject GetSmoObject(Urn urn)
        {
            return urn.Target;
        }
    }

    public class DatabaseCollection
    {
        private readonly Server _server;
        internal DatabaseCollection(Server server) { _server = server; }

        public Database this[string name]
        {
            // Any name gives a new Database here without a check, whereas SMO's collection gives
            // null for a database the server lacks.
            get { return new Database { Name = name, Parent = _server }; }
        }
    }

    public class Database : SqlSmoObject
    {
        internal Database() { }

        public Server Parent { get; internal set; }

        public TableCollection Tables { get { return new TableCollection(this); } }

        public SqlAssemblyCollection Assemblies { get { return new SqlAssemblyCollection(this); } }

        internal List<object[]> Run(string sql, string paramName = null, object paramValue = null)
        {
            return Parent.Connection.Run(Name, sql, paramName, paramValue);
        }

        internal bool Exists(string query, string name)
        {
            return Run(query, "@name", name).Count > 0;
        }
    }

    public class TableCollection
    {
        private readonly Database _db;
        internal TableCollection(Database db) { _db = db; }

        public Table this[string name]
        {
            // Any name gives a Table here too, whereas SMO gives null for a missing table.
            get { return new Table { Name = name, Parent = _db }; }
        }
    }

    public class Table : SqlSmoObject
    {
        internal Table() { }

        public Database Parent { get; internal set; }

        public TriggerCollection Triggers { get { return new TriggerCollection(this); } }
    }

    public class TriggerCollection
    {
        private const string ExistsQuery = "select name from sysobjects where type in ('TR', 'TA') and name = @name";
        private readonly Table _table;
        internal TriggerCollection(Table table) { _table = table; }

        public bool Contains(string name)
        {
            return _table.Parent.Exists(ExistsQuery, name);
        }

        public Trigger this[string name]
        {
            get { return Contains(name) ? new Trigger { Name = name, Parent = _table } : null; }
        }
    }

    public class Trigger : SqlSmoObject
    {
        private Table _parent;

        public Table Parent
        {
            get { return _parent; }
            set { _parent = value; Owner = value == null ? null : value.Parent; }
        }

        /// <summary>Only false is supported: the header is built from the properties below.</summary>
        public bool TextMode { get; set; }
        public bool Insert { get; set; }
        public bool Update { get; set; }
        public bool Delete { get; set; }
        public ImplementationType ImplementationType { get; set; }
        public string TextBody { get; set; }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public string MethodName { get; set; }

        public void Create()
        {
            if (TextMode)
                throw new NotSupportedException("Trigger.TextMode = true is not supported.");
            List<string> events = new List<string>();
            if (Insert) events.Add("INSERT");
            if (Update) events.Add("UPDATE");
            if (Delete) events.Add("DELETE");
            string body = ImplementationType == ImplementationType.SqlClr
                ? "EXTERNAL NAME " + Quote(AssemblyName) + "." + Quote(ClassName) + "." + Quote(MethodName)
                : TextBody;
            Owner.Run("CREATE TRIGGER " + Quote(Name) + " ON " + Quote(Parent.Name)
                + " FOR " + string.Join(", ", events) + " AS\r\n" + body);
        }

        public void Drop()
        {
            Owner.Run("DROP TRIGGER " + Quote(Name));
        }
    }

    public class StoredProcedure : SqlSmoObject
    {
        internal StoredProcedure() { }

        public void Drop()
        {
            Owner.Run("DROP PROCEDURE " + Quote(Name));
        }
    }

    public class SqlAssemblyCollection
    {
        private const string ExistsQuery = "select name from sys.assemblies where name = @name";
        private readonly Database _db;
        internal SqlAssemblyCollection(Database db) { _db = db; }

        public bool Contains(string name)
        {
            return _db.Exists(ExistsQuery, name);
        }

        public SqlAssembly this[string name]
        {
            get { return Contains(name) ? new SqlAssembly { Name = name, Parent = _db } : null; }
        }
    }

    public class SqlAssembly : SqlSmoObject
    {
        public Database Parent
        {
            get { return Owner; }
            set { Owner = value; }
        }

        /// <summary>Sends the file's bytes as the assembly's bits.</summary>
        public void Create(string file)
        {
            Owner.Run("CREATE ASSEMBLY " + Quote(Name) + " FROM @bits", "@bits", File.ReadAllBytes(file));
        }

        public void Drop()
        {
            Owner.Run("DROP ASSEMBLY " + Quote(Name));
        }
    }

    public class DependencyTreeNode
    {
        internal DependencyTreeNode() { }

        public DependencyTreeNode FirstChild { get; internal set; }
        public DependencyTreeNode NextSibling { get; internal set; }
        public Urn Urn { get; internal set; }
    }

    /// <summary>Its children are the objects asked about; theirs are the objects made from them.</summary>
    public class DependencyTree : DependencyTreeNode
    {
        internal DependencyTree() { }
    }

    public class Scripter
    {
        private const string ModulesQuery =
            "select o.name, o.type from sys.assembly_modules m"
            + " join sys.assemblies a on a.assembly_id = m.assembly_id"
            + " join sys.objects o on o.object_id = m.object_id where a.name = @name";

        /// <summary>
        /// The server argument is ignored here, whereas SMO keeps it as the Scripter's Server.
        /// </summary>
        public Scripter(Server server) { }

        /// <summary>Finds the objects made from each assembly (CLR procedures, triggers and the
        /// rest), one level deep.</summary>
        public DependencyTree DiscoverDependencies(SqlSmoObject[] objects, DependencyType dependencyType)
        {
            DependencyTree tree = new DependencyTree();
            List<DependencyTreeNode> roots = new List<DependencyTreeNode>();
            foreach (SqlSmoObject obj in objects)
            {
                SqlAssembly assembly = obj as SqlAssembly;
                if (assembly == null)
                    throw new NotSupportedException("Only assembly dependencies are supported.");
                List<DependencyTreeNode> children = new List<DependencyTreeNode>();
                foreach (object[] row in assembly.Parent.Run(ModulesQuery, "@name", assembly.Name))
                {
                    string type = Convert.ToString(row[1]).Trim();
                    SqlSmoObject dep = type == "PC" ? new StoredProcedure()
                        : type == "TA" ? (SqlSmoObject)new Trigger() : new SqlSmoObject();
                    dep.Name = Convert.ToString(row[0]);
                    dep.Owner = assembly.Parent;
                    children.Add(new DependencyTreeNode { Urn = new Urn(dep) });
                }
                roots.Add(new DependencyTreeNode { Urn = new Urn(assembly), FirstChild = Link(children) });
            }
            tree.FirstChild = Link(roots);
            return tree;
        }

        private static DependencyTreeNode Link(List<DependencyTreeNode> nodes)
        {
            for (int i = 0; i + 1 < nodes.Count; i++)
                nodes[i].NextSibling = nodes[i + 1];
            return nodes.Count > 0 ? nodes[0] : null;
        }
    }
}
