// Stands in for the central web service's own store: brokers, operations, central ids and
// balances, kept as one XML file (state.xml) in the data folder; plus the payload work central does
// on the DTO files (RC4 through the framework's ProtocolStream) and the call records (calls/).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.RetailFramework.IO;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.Stubs.Central
{
    public class BrokerRecord
    {
        public int Id, SiteID;
        public string SiteKey, RemoteID, BrokerCode, BrokerKey, AccessKey, Machine, Version, LastCheckIn, Mode;
    }

    public class OpRecord
    {
        /// <summary>0 while an outbox file waits for a broker to ask for its entity.</summary>
        public int Broker;
        public string Entity, Source;
        public bool Closed;
        public CSiteOp Op;
    }

    public class Pair { public string K, V; }

    public class State
    {
        public int NextBroker = 1, NextOp = 1, NextEntity = 1000, NextTrans = 1;
        /// <summary>Every sync counter handed out; goes up with each outbox file.</summary>
        public int Generation;
        public List<BrokerRecord> Brokers = new List<BrokerRecord>();
        public List<OpRecord> Ops = new List<OpRecord>();
        public List<Pair> CentralIds = new List<Pair>(), GiftCards = new List<Pair>(), Charges = new List<Pair>();

        static readonly XmlSerializer Xs = new XmlSerializer(typeof(State));
        static string FileName { get { return Path.Combine(Settings.Data, "state.xml"); } }

        public static State Load()
        {
            if (!File.Exists(FileName)) return new State();
            using (var f = File.OpenRead(FileName)) return (State)Xs.Deserialize(f);
        }

        public void Save()
        {
            using (var f = File.Create(FileName)) Xs.Serialize(f, this);
        }

        public BrokerRecord Broker(int id) { return Brokers.FirstOrDefault(b => b.Id == id); }

        public static string Get(List<Pair> list, string key) { var p = list.FirstOrDefault(x => x.K == key); return p == null ? null : p.V; }
        public static void Put(List<Pair> list, string key, string value)
        {
            var p = list.FirstOrDefault(x => x.K == key);
            if (p == null) list.Add(new Pair { K = key, V = value }); else p.V = value;
        }

        /// <summary>The central id of an entity element, the same one again for the same RemoteId.</summary>
        public int CentralId(string element, string remoteId)
        {
            string key = element + "|" + remoteId, id = string.IsNullOrEmpty(remoteId) ? null : Get(CentralIds, key);
            if (id != null) return int.Parse(id);
            int n = NextEntity++;
            if (!string.IsNullOrEmpty(remoteId)) Put(CentralIds, key, n.ToString());
            return n;
        }
    }

    static class Files
    {
        public const string Tag = "(!GarlavexPackage!)";

        /// <summary>"/Entity:Customer /Action:Update" as name -> value.</summary>
        public static Dictionary<string, string> Params(string text)
        {
            var d = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(text ?? "", @"/(\w+)(?::(\S+))?")) d[m.Groups[1].Value] = m.Groups[2].Value;
            return d;
        }

        public static string Param(this Dictionary<string, string> d, string name) { string v; return d.TryGetValue(name, out v) ? v : null; }

        public static string FtpPath(string ftpPath) { return Path.Combine(Settings.FtpRoot, ftpPath.Replace('\\', '/').TrimStart('/')); }

        public static bool Luhn(string number)
        {
            int sum = 0, n = 0;
            for (int i = number.Length - 1; i >= 0; i--, n++)
            {
                if (!char.IsDigit(number[i])) return false;
                int d = (number[i] - '0') * (n % 2 == 1 ? 2 : 1);
                sum += d > 9 ? d - 9 : d;
            }
            return n >= 12 && sum % 10 == 0;
        }

        public static string Now() { return DateTime.Now.ToString("M/d/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture); }

        static bool Encrypted(string path)
        {
            var head = new byte[Encoding.UTF8.GetByteCount(Tag)];
            using (var f = File.OpenRead(path)) return f.Read(head, 0, head.Length) == head.Length && Encoding.UTF8.GetString(head) == Tag;
        }

        /// <summary>Reads a DTO file, RC4-packaged or plain.</summary>
        public static XmlDocument ReadDto(string path)
        {
            var doc = new XmlDocument { XmlResolver = null };
            using (var s = new ProtocolStream(ProtocolStreamDirection.Read, path, false, Encrypted(path))) doc.Load(s);
            return doc;
        }

        /// <summary>Puts an outbox file on the FTP server packaged as the broker reads downloads; returns its entity count.</summary>
        public static int PutOnFtp(string source, string target)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            XmlDocument doc = ReadDto(source);
            if (Encrypted(source)) File.Copy(source, target, true);
            else
                using (var s = new ProtocolStream(ProtocolStreamDirection.Write, target, false, true))
                {
                    byte[] b = File.ReadAllBytes(source);
                    s.Write(b, 0, b.Length);
                }
            return doc.DocumentElement == null ? 0 : doc.DocumentElement.ChildNodes.OfType<XmlElement>().Count();
        }

        /// <summary>
        /// Central's answer to uploaded entities, in the DTO results form (per entity element: Id,
        /// RemoteId, Status, Reason, with nested entities kept in their containers). Each entity
        /// gets a central id; the payload's top-level entities are kept under entities/Entity/id.xml, and a delete removes them.
        /// </summary>
        public static XmlDocument Results(State s, XmlDocument payload, string entity, bool delete, out int count)
        {
            var results = new XmlDocument();
            count = 0;
            XmlElement root = payload.DocumentElement;
            if (root == null) return results;
            count = Result(s, root, results, delete, delete ? null : ResultElements(entity));
            string dir = Path.Combine(Settings.Data, "entities", entity ?? root.Name);
            Directory.CreateDirectory(dir);
            foreach (XmlElement e in root.ChildNodes.OfType<XmlElement>())
                if (e["Id"] != null && delete) File.Delete(Path.Combine(dir, e["Id"].InnerText + ".xml"));
                else if (e["Id"] != null)
                    File.WriteAllText(Path.Combine(dir, e["Id"].InnerText + ".xml"), "<" + root.Name + ">" + e.OuterXml + "</" + root.Name + ">");
            return results;
        }

        static DTOAttribute DtoOf(string entity)
        {
            return typeof(DTO).Assembly.GetTypes().SelectMany(t => t.GetCustomAttributes(typeof(DTOAttribute), false).Cast<DTOAttribute>())
                .FirstOrDefault(a => a.EntityName == entity);
        }

        /// <summary>The top element the entity's DTO writes (e.g. SalesOrders), or the entity name.</summary>
        public static string RootElement(string entity)
        {
            var dto = DtoOf(entity);
            var top = dto == null ? null : dto.Type.GetCustomAttributes(typeof(DTOXmlElementAttribute), true).Cast<DTOXmlElementAttribute>()
                .FirstOrDefault(e => e.ParentElement == null && e.ChildType == null);
            return top == null ? entity : top.ElementName;
        }

        /// <summary>The element names the entity's DTO (by its DTOAttribute) writes in results; null when no DTO is known.</summary>
        static HashSet<string> ResultElements(string entity)
        {
            var dto = DtoOf(entity);
            if (dto == null) return null;
            return new HashSet<string>(dto.Type.GetCustomAttributes(typeof(DTOXmlElementAttribute), true).Cast<DTOXmlElementAttribute>()
                .Where(e => (e.Purpose & DTOPurpose.Results) != 0).Select(e => e.ElementName));
        }

        static int Result(State s, XmlElement src, XmlNode parent, bool delete, HashSet<string> allowed)
        {
            XmlDocument doc = parent as XmlDocument ?? parent.OwnerDocument;
            XmlElement e = (XmlElement)parent.AppendChild(doc.CreateElement(src.Name));
            int n = 0, cid;
            XmlElement id = src["Id"], remote = src["RemoteId"];
            if (id != null || remote != null)
            {
                string status = "Updated";
                bool known = id != null && int.TryParse(id.InnerText, out cid) && cid > 0;
                if (delete) status = "Deleted";
                else if (!known) { status = "Added"; if (id == null) id = (XmlElement)src.AppendChild(src.OwnerDocument.CreateElement("Id")); id.InnerText = s.CentralId(src.Name, remote == null ? null : remote.InnerText).ToString(); }
                foreach (var kv in new[] { new[] { "Id", id == null ? "" : id.InnerText }, new[] { "RemoteId", remote == null ? "" : remote.InnerText }, new[] { "Status", status }, new[] { "Reason", "" } })
                    e.AppendChild(doc.CreateElement(kv[0])).InnerText = kv[1];
                n++;
            }
            foreach (XmlElement c in src.ChildNodes.OfType<XmlElement>().ToList())
                if (c.SelectSingleNode(".//Id|.//RemoteId") != null && (allowed == null || allowed.Contains(c.Name))) n += Result(s, c, e, delete, allowed);
            return n;
        }

        static readonly Dictionary<Type, XmlSerializer> serializers = new Dictionary<Type, XmlSerializer>();

        /// <summary>Appends a call's request (as XML, or a line of text) to calls/Method.log.</summary>
        public static void Record(string method, object request)
        {
            var sb = new StringBuilder("# " + DateTime.Now.ToString("s") + Environment.NewLine);
            if (request is string) sb.Append(request);
            else
            {
                XmlSerializer xs;
                if (!serializers.TryGetValue(request.GetType(), out xs)) serializers[request.GetType()] = xs = new XmlSerializer(request.GetType());
                using (var w = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true })) xs.Serialize(w, request);
            }
            File.AppendAllText(Path.Combine(Settings.Data, "calls", method + ".log"), sb.AppendLine().ToString());
        }
    }
}
