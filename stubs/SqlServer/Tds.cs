/*
 * Stand-in for SQL Server's network side: the TDS 7.4 protocol as System.Data.SqlClient speaks it
 * (PRELOGIN without encryption, LOGIN7 with a SQL login, SQL batches, RPC requests and
 * transaction-manager requests), turning each request into calls on Session (Session.cs) and the
 * answers into TDS tokens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace GARLAVEX.Stubs.SqlServer
{
    /// <summary>A column or parameter type in SQL Server's terms.</summary>
    class Col
    {
        public string Name = "", Type = "int";
        public int Len;            // characters or bytes; -1 = max
        public byte Prec, Scale;
        public bool Nullable = true, Identity;

        public static Col Parse(string name, string type)
        {
            var c = new Col { Name = name };
            type = type.Trim().ToLowerInvariant();
            int p = type.IndexOf('(');
            string args = p < 0 ? "" : type.Substring(p + 1).TrimEnd(')', ' ');
            c.Type = (p < 0 ? type : type.Substring(0, p)).Trim();
            string[] a = args.Split(',');
            int n1 = 0, n2 = 0;
            bool has1 = args.Length > 0 && int.TryParse(a[0].Trim() == "max" ? "-1" : a[0].Trim(), out n1);
            if (a.Length > 1) int.TryParse(a[1].Trim(), out n2);
            // SQL Server keeps smallmoney, smalldatetime, datetime2 and date as types of their
            // own, each with its own range and precision; here they all become money or datetime.
            switch (c.Type)
            {
                case "integer": c.Type = "int"; break;
                case "numeric": c.Type = "decimal"; break;
                case "smallmoney": c.Type = "money"; break;
                case "smalldatetime": case "datetime2": case "date": c.Type = "datetime"; break;
                case "rowversion": c.Type = "timestamp"; break;
                case "sysname": c.Type = "nvarchar"; n1 = 128; has1 = true; break;
                case "double": c.Type = "float"; break;
            }
            switch (c.Type)
            {
                case "decimal": c.Prec = (byte)(has1 ? n1 : 18); c.Scale = (byte)n2; break;
                case "float": if (has1 && n1 <= 24) c.Type = "real"; break;
                case "nvarchar": case "varchar": case "nchar": case "char": case "varbinary": case "binary":
                    c.Len = has1 ? n1 : (c.Type.StartsWith("var") || c.Type.StartsWith("nvar") ? 1 : 1); break;
            }
            return c;
        }

        public bool IsString { get { return Type.EndsWith("char") || Type.EndsWith("text"); } }
    }

    class RpcParam { public string Name; public object Value; public bool Output; public Col Type; }

    /// <summary>Writes TDS tokens into one response message.</summary>
    class TokenWriter
    {
        public MemoryStream Ms = new MemoryStream();
        public BinaryWriter W;
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        public TokenWriter() { W = new BinaryWriter(Ms, Encoding.Unicode); }

        public void BVar(string s) { s = s ?? ""; W.Write((byte)s.Length); W.Write(Encoding.Unicode.GetBytes(s)); }
        public void USVar(string s) { s = s ?? ""; W.Write((ushort)s.Length); W.Write(Encoding.Unicode.GetBytes(s)); }

        public void Done(byte token, ushort status, ushort cmd, long count)
        {
            W.Write(token); W.Write(status); W.Write(cmd); W.Write(count);
        }

        public void EnvChange(byte type, string nv, string ov)
        {
            var b = new TokenWriter();
            b.W.Write(type); b.BVar(nv); b.BVar(ov);
            W.Write((byte)0xE3); W.Write((ushort)b.Ms.Length); W.Write(b.Ms.ToArray());
        }

        public void EnvChangeBytes(byte type, byte[] nv, byte[] ov)
        {
            W.Write((byte)0xE3); W.Write((ushort)(3 + nv.Length + ov.Length)); W.Write(type);
            W.Write((byte)nv.Length); W.Write(nv); W.Write((byte)ov.Length); W.Write(ov);
        }

        public void Collations() { EnvChangeBytes(7, Collation, new byte[0]); }

        public void Message(bool error, int number, byte cls, string msg, string proc = "")
        {
            var b = new TokenWriter();
            b.W.Write(number); b.W.Write((byte)1); b.W.Write(cls); b.USVar(msg); b.BVar("GARLAVEXSQL"); b.BVar(proc); b.W.Write(1);
            W.Write(error ? (byte)0xAA : (byte)0xAB); W.Write((ushort)b.Ms.Length); W.Write(b.Ms.ToArray());
        }

        public void LoginAck()
        {
            var b = new TokenWriter();
            b.W.Write((byte)1); b.W.Write(new byte[] { 0x74, 0, 0, 4 }); b.BVar("Microsoft SQL Server");
            b.W.Write(new byte[] { 10, 50, 0x06, 0x40 });
            W.Write((byte)0xAD); W.Write((ushort)b.Ms.Length); W.Write(b.Ms.ToArray());
        }

        public void ColMetadata(List<Col> cols)
        {
            W.Write((byte)0x81); W.Write((ushort)cols.Count);
            foreach (var c in cols)
            {
                W.Write(c.Type == "timestamp" ? 0x50 : 0);
                ushort flags = (ushort)((c.Nullable ? 1 : 0) | (c.Identity ? 0x10 : 0) | 0x08);
                W.Write(flags);
                TypeInfo(c, true);
                BVar(c.Name);
            }
        }

        void Text(byte t, Col c, bool meta, bool coll)
        {
            W.Write(t); W.Write(0x7FFFFFFF); if (coll) W.Write(Collation);
            // The table name sent for text, ntext and image columns is a fixed one-part name here,
            // where SQL Server sends the name of the column's real table.
            if (meta) { W.Write((byte)1); USVar("t"); }
        }

        public void TypeInfo(Col c, bool meta)
        {
            switch (c.Type)
            {
                case "int": W.Write((byte)0x26); W.Write((byte)4); break;
                case "bigint": W.Write((byte)0x26); W.Write((byte)8); break;
                case "smallint": W.Write((byte)0x26); W.Write((byte)2); break;
                case "tinyint": W.Write((byte)0x26); W.Write((byte)1); break;
                case "bit": W.Write((byte)0x68); W.Write((byte)1); break;
                case "decimal": W.Write((byte)0x6A); W.Write((byte)17); W.Write(c.Prec == 0 ? (byte)18 : c.Prec); W.Write(c.Scale); break;
                case "money": W.Write((byte)0x6E); W.Write((byte)8); break;
                case "float": W.Write((byte)0x6D); W.Write((byte)8); break;
                case "real": W.Write((byte)0x6D); W.Write((byte)4); break;
                case "datetime": W.Write((byte)0x6F); W.Write((byte)8); break;
                case "uniqueidentifier": W.Write((byte)0x24); W.Write((byte)16); break;
                case "nvarchar": case "nchar":
                    W.Write(c.Type == "nchar" ? (byte)0xEF : (byte)0xE7); W.Write(c.Len < 0 ? (ushort)0xFFFF : (ushort)(c.Len * 2)); W.Write(Collation); break;
                case "varchar": case "char":
                    W.Write(c.Type == "char" ? (byte)0xAF : (byte)0xA7); W.Write(c.Len < 0 ? (ushort)0xFFFF : (ushort)c.Len); W.Write(Collation); break;
                case "varbinary": case "binary": case "timestamp":
                    W.Write(c.Type == "varbinary" ? (byte)0xA5 : (byte)0xAD); W.Write(c.Type == "timestamp" ? (ushort)8 : c.Len < 0 ? (ushort)0xFFFF : (ushort)c.Len); break;
                case "ntext": Text(0x63, c, meta, true); break;
                case "text": Text(0x23, c, meta, true); break;
                case "image": Text(0x22, c, meta, false); break;
                default: throw new SqlError(50000, "Unsupported type " + c.Type);
            }
        }

        public void Row(List<Col> cols, object[] values)
        {
            W.Write((byte)0xD1);
            for (int i = 0; i < cols.Count; i++) Value(cols[i], values[i]);
        }

        void Plp(byte[] b)
        {
            if (b == null) { W.Write(ulong.MaxValue); return; }
            W.Write((ulong)b.Length); if (b.Length > 0) { W.Write(b.Length); W.Write(b); } W.Write(0);
        }

        /// <summary>Writes a value. SqlClient reads a NOT NULL int, bit, float, money or datetime
        /// column as the fixed-length type, without the length byte.</summary>
        public void Value(Col c, object v)
        {
            bool nul = v == null || v is DBNull;
            if (!c.Nullable && !nul && "int bigint smallint tinyint bit float real money datetime".Split(' ').Contains(c.Type))
            {
                long at = Ms.Position;
                Value(new Col { Type = c.Type, Len = c.Len }, v);
                byte[] all = Ms.ToArray();
                Ms.SetLength(at); Ms.Position = at;
                W.Write(all, (int)at + 1, all.Length - (int)at - 1);
                return;
            }
            switch (c.Type)
            {
                case "int": case "bigint": case "smallint": case "tinyint":
                    {
                        int n = c.Type == "int" ? 4 : c.Type == "bigint" ? 8 : c.Type == "smallint" ? 2 : 1;
                        if (nul) { W.Write((byte)0); break; }
                        long l = Convert.ToInt64(v); W.Write((byte)n);
                        W.Write(BitConverter.GetBytes(l), 0, n); break;
                    }
                case "bit": if (nul) W.Write((byte)0); else { W.Write((byte)1); W.Write(Convert.ToBoolean(v) ? (byte)1 : (byte)0); } break;
                case "decimal":
                    {
                        if (nul) { W.Write((byte)0); break; }
                        decimal d = Convert.ToDecimal(v);
                        for (int i = 0; i < c.Scale; i++) d *= 10;
                        d = Math.Round(d);
                        int[] bits = decimal.GetBits(d);
                        W.Write((byte)17); W.Write(d >= 0 ? (byte)1 : (byte)0);
                        W.Write(bits[0]); W.Write(bits[1]); W.Write(bits[2]); W.Write(0); break;
                    }
                case "money":
                    {
                        if (nul) { W.Write((byte)0); break; }
                        long m = (long)Math.Round(Convert.ToDecimal(v) * 10000m);
                        W.Write((byte)8); W.Write((int)(m >> 32)); W.Write((uint)m); break;
                    }
                case "float": if (nul) W.Write((byte)0); else { W.Write((byte)8); W.Write(Convert.ToDouble(v)); } break;
                case "real": if (nul) W.Write((byte)0); else { W.Write((byte)4); W.Write(Convert.ToSingle(v)); } break;
                case "datetime":
                    {
                        if (nul) { W.Write((byte)0); break; }
                        DateTime dt = (DateTime)v;
                        int days = (int)(dt.Date - new DateTime(1900, 1, 1)).TotalDays;
                        long ticks = (long)Math.Round(dt.TimeOfDay.Ticks / 10000.0 * 0.3);
                        if (ticks >= 25920000) { days++; ticks = 0; }
                        W.Write((byte)8); W.Write(days); W.Write((uint)ticks); break;
                    }
                case "uniqueidentifier": if (nul) W.Write((byte)0); else { W.Write((byte)16); W.Write(((Guid)v).ToByteArray()); } break;
                case "nvarchar": case "nchar": case "varchar": case "char":
                    {
                        Encoding enc = c.Type[0] == 'n' ? Encoding.Unicode : Session.Ansi;
                        byte[] b = nul ? null : enc.GetBytes((string)v);
                        if (c.Len < 0) { Plp(b); break; }
                        if (b == null) W.Write((ushort)0xFFFF); else { W.Write((ushort)b.Length); W.Write(b); }
                        break;
                    }
                case "varbinary": case "binary": case "timestamp":
                    {
                        byte[] b = nul ? null : (byte[])v;
                        if (c.Len < 0 && c.Type != "timestamp") { Plp(b); break; }
                        if (b == null) W.Write((ushort)0xFFFF); else { W.Write((ushort)b.Length); W.Write(b); }
                        break;
                    }
                case "ntext": case "text": case "image":
                    {
                        if (nul) { W.Write((byte)0); break; }
                        byte[] b = v as byte[] ?? (c.Type == "ntext" ? Encoding.Unicode : Session.Ansi).GetBytes((string)v);
                        // The text pointer and timestamp are all zero bytes here, where SQL Server
                        // sends real ones for the value.
                        W.Write((byte)16); W.Write(new byte[16]); W.Write(new byte[8]); W.Write(b.Length); W.Write(b); break;
                    }
            }
        }
    }

    /// <summary>One client connection: reads TDS messages, answers them.</summary>
    class TdsConnection
    {
        readonly NetworkStream net;
        readonly Server server;
        int packetSize = 4096;
        Session session;

        public TdsConnection(TcpClient client, Server server) { net = client.GetStream(); this.server = server; }

        byte[] ReadMessage(out byte type, out byte firstStatus)
        {
            var ms = new MemoryStream(); type = 0; firstStatus = 0; bool first = true;
            byte[] h = new byte[8];
            while (true)
            {
                if (!ReadFull(h, 8)) return null;
                if (first) { type = h[0]; firstStatus = h[1]; first = false; }
                int len = (h[2] << 8) | h[3];
                byte[] body = new byte[len - 8];
                if (!ReadFull(body, body.Length)) return null;
                ms.Write(body, 0, body.Length);
                if ((h[1] & 1) != 0) return ms.ToArray();
            }
        }

        bool ReadFull(byte[] b, int n)
        {
            int got = 0;
            while (got < n) { int r = net.Read(b, got, n - got); if (r <= 0) return false; got += r; }
            return true;
        }

        void Send(byte type, byte[] data)
        {
            int max = packetSize - 8, off = 0; byte id = 1;
            do
            {
                int n = Math.Min(max, data.Length - off);
                byte[] p = new byte[n + 8];
                p[0] = type; p[1] = (byte)(off + n >= data.Length ? 1 : 0);
                p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8); p[6] = id++;
                Buffer.BlockCopy(data, off, p, 8, n);
                net.Write(p, 0, p.Length);
                off += n;
            } while (off < data.Length);
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    byte type, status;
                    byte[] msg = ReadMessage(out type, out status);
                    if (msg == null) break;
                    var tw = new TokenWriter();
                    switch (type)
                    {
                        case 0x12: Send(4, PreLogin()); continue;
                        case 0x10: if (!Login(msg, tw)) { Send(4, tw.Ms.ToArray()); return; } break;
                        case 0x06: tw.Done(0xFD, 0x20, 0, 0); break;
                        default:
                            if (session == null) return;
                            if ((status & 0x08) != 0) session.Reset();
                            session.Out = tw;
                            Request(type, msg, tw);
                            break;
                    }
                    Send(4, tw.Ms.ToArray());
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (Exception ex) { Console.Error.WriteLine("connection: " + ex); }
            finally { if (session != null) session.Close(); net.Close(); }
        }

        static byte[] PreLogin()
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS
            var ms = new MemoryStream();
            byte[][] data = { new byte[] { 10, 50, 0x06, 0x40, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            int off = data.Length * 5 + 1;
            for (int i = 0; i < data.Length; i++)
            {
                ms.WriteByte((byte)i); ms.WriteByte((byte)(off >> 8)); ms.WriteByte((byte)off);
                ms.WriteByte(0); ms.WriteByte((byte)data[i].Length); off += data[i].Length;
            }
            ms.WriteByte(0xFF);
            foreach (var d in data) ms.Write(d, 0, d.Length);
            return ms.ToArray();
        }

        static string LoginString(byte[] m, int at)
        {
            int off = BitConverter.ToUInt16(m, at), len = BitConverter.ToUInt16(m, at + 2);
            return Encoding.Unicode.GetString(m, off, len * 2);
        }

        bool Login(byte[] m, TokenWriter tw)
        {
            int requested = BitConverter.ToInt32(m, 8);
            string user = LoginString(m, 40), db = LoginString(m, 68);
            int poff = BitConverter.ToUInt16(m, 44), plen = BitConverter.ToUInt16(m, 46);
            byte[] pb = new byte[plen * 2];
            for (int i = 0; i < pb.Length; i++)
            {
                byte b = (byte)(m[poff + i] ^ 0xA5);
                pb[i] = (byte)((b << 4) | (b >> 4));
            }
            string password = Encoding.Unicode.GetString(pb);
            // Only the login sa is accepted here, checked against the server's one password; SQL
            // Server checks any SQL login it holds and also accepts Windows logins.
            if (!string.Equals(user, "sa", StringComparison.OrdinalIgnoreCase) || password != server.Password)
            {
                tw.Message(true, 18456, 14, string.Format("Login failed for user '{0}'.", user));
                tw.Done(0xFD, 0x02, 0, 0);
                return false;
            }
            // With no database in the login, this stub uses master; SQL Server uses the login's
            // own default database, which need not be master.
            if (string.IsNullOrEmpty(db)) db = "master";
            session = new Session(server);
            try { session.Use(db, true); }
            catch (SqlError e) { tw.Message(true, e.Number, 16, e.Message); tw.Done(0xFD, 0x02, 0, 0); return false; }
            session.Out = tw;
            if (requested >= 512 && requested <= 32767) packetSize = requested;
            tw.EnvChange(1, session.Database, "master");
            tw.Collations();
            tw.EnvChange(2, "us_english", "");
            tw.Message(false, 5701, 0, "Changed database context to '" + session.Database + "'.");
            tw.LoginAck();
            tw.EnvChange(4, packetSize.ToString(), "4096");
            tw.Done(0xFD, 0, 0, 0);
            return true;
        }

        void Request(byte type, byte[] m, TokenWriter tw)
        {
            var r = new BinaryReader(new MemoryStream(m), Encoding.Unicode);
            int headers = r.ReadInt32();                  // ALL_HEADERS (TDS 7.2+)
            r.BaseStream.Position = headers;
            switch (type)
            {
                case 0x01:
                    string sql = Encoding.Unicode.GetString(m, headers, m.Length - headers);
                    session.Batch(sql);
                    break;
                case 0x03:
                    Rpc(r);
                    break;
                case 0x0E:
                    Tm(r);
                    break;
                default:
                    // SQL Server also accepts bulk load requests, which this stub answers with an
                    // error.
                    tw.Message(true, 50000, 16, "Unsupported request type " + type);
                    tw.Done(0xFD, 2, 0, 0);
                    break;
            }
        }

        void Tm(BinaryReader r)
        {
            ushort req = r.ReadUInt16();
            string name = "";
            Func<string> readName = () => { if (r.BaseStream.Position >= r.BaseStream.Length) return ""; int n = r.ReadByte(); return new string(r.ReadChars(n)); };
            try
            {
                switch (req)
                {
                    case 5: r.ReadByte(); name = readName(); session.BeginTran(name); break;
                    case 7: name = readName(); session.CommitTran(); break;
                    case 8: name = readName(); session.RollbackTran(name); break;
                    case 9: name = readName(); session.SaveTran(name); break;
                    // Any other transaction-manager request, such as those for distributed
                    // transactions, gets a plain DONE here and does nothing, where SQL Server acts
                    // on it.
                    default: break;
                }
                session.Out.Done(0xFD, 0, 0, 0);
            }
            catch (SqlError e) { session.Out.Message(true, e.Number, 16, e.Message); session.Out.Done(0xFD, 2, 0, 0); }
        }

        void Rpc(BinaryReader r)
        {
            ushort nameLen = r.ReadUInt16();
            string proc;
            // A procedure id other than 10 becomes a "#" name here, where SQL Server runs its own
            // built-in procedure for each id, such as the cursor and prepare procedures.
            if (nameLen == 0xFFFF) { ushort id = r.ReadUInt16(); proc = id == 10 ? "sp_executesql" : "#" + id; }
            else proc = new string(r.ReadChars(nameLen));
            r.ReadUInt16();
            var ps = new List<RpcParam>();
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                var p = new RpcParam();
                int n = r.ReadByte();
                // A batch separator ends reading here, so only the first RPC in a message runs;
                // SQL Server runs every RPC in the batch.
                if (n == 0x80 || n == 0xFF && ps.Count > 0) break;
                p.Name = new string(r.ReadChars(n));
                byte status = r.ReadByte();
                p.Output = (status & 1) != 0;
                p.Value = ReadParam(r, out p.Type);
                ps.Add(p);
            }
            session.Rpc(proc, ps);
        }

        static byte[] ReadPlp(BinaryReader r)
        {
            ulong total = r.ReadUInt64();
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            while (true) { int n = r.ReadInt32(); if (n == 0) break; var b = r.ReadBytes(n); ms.Write(b, 0, b.Length); }
            return ms.ToArray();
        }

        static DateTime Base1900 = new DateTime(1900, 1, 1);

        /// <summary>Reads a parameter's TYPE_INFO and value.</summary>
        static object ReadParam(BinaryReader r, out Col c)
        {
            byte t = r.ReadByte();
            c = new Col();
            int fixedLen = 0;
            switch (t)
            {
                case 0x1F: c.Type = "int"; return DBNull.Value;
                case 0x30: fixedLen = 1; break;
                case 0x32: fixedLen = 1; break;
                case 0x34: fixedLen = 2; break;
                case 0x38: fixedLen = 4; break;
                case 0x7F: case 0x3D: case 0x3E: case 0x3C: fixedLen = 8; break;
                case 0x3A: case 0x3B: case 0x7A: fixedLen = 4; break;
            }
            if (fixedLen > 0)
            {
                byte mapped = t == 0x32 ? (byte)0x68 : t == 0x3B || t == 0x3E ? (byte)0x6D : t == 0x3A || t == 0x3D ? (byte)0x6F : t == 0x3C || t == 0x7A ? (byte)0x6E : (byte)0x26;
                return ReadVal(r, mapped, fixedLen, fixedLen, 0, c);
            }
            switch (t)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                    {
                        int max = r.ReadByte(); int len = r.ReadByte();
                        return ReadVal(r, t, max, len, 0, c);
                    }
                case 0x6A: case 0x6C:
                    {
                        r.ReadByte(); c.Type = "decimal"; c.Prec = r.ReadByte(); c.Scale = r.ReadByte();
                        int len = r.ReadByte(); if (len == 0) return DBNull.Value;
                        bool pos = r.ReadByte() == 1; byte[] mag = r.ReadBytes(len - 1);
                        var full = new byte[16]; Buffer.BlockCopy(mag, 0, full, 0, Math.Min(mag.Length, 12));
                        decimal d = new decimal(BitConverter.ToInt32(full, 0), BitConverter.ToInt32(full, 4), BitConverter.ToInt32(full, 8), !pos, c.Scale);
                        return d;
                    }
                case 0x28: case 0x29: case 0x2A: case 0x2B:
                    {
                        byte scale = t == 0x28 ? (byte)0 : r.ReadByte(); c.Type = "datetime";
                        int len = r.ReadByte(); if (len == 0) return DBNull.Value;
                        byte[] b = r.ReadBytes(len);
                        long time = 0; int tl = t == 0x28 ? 0 : len - 3 - (t == 0x2B ? 2 : 0);
                        for (int i = tl - 1; i >= 0; i--) time = (time << 8) | b[i];
                        int days = b[tl] | (b[tl + 1] << 8) | (b[tl + 2] << 16);
                        for (int i = scale; i < 7; i++) time *= 10;
                        return new DateTime(1, 1, 1).AddDays(days).AddTicks(time);
                    }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                    {
                        ushort max = r.ReadUInt16();
                        bool chars = t != 0xA5 && t != 0xAD, uni = t == 0xE7 || t == 0xEF;
                        if (chars) r.ReadBytes(5);
                        c.Type = t == 0xE7 ? "nvarchar" : t == 0xEF ? "nchar" : t == 0xA7 ? "varchar" : t == 0xAF ? "char" : t == 0xA5 ? "varbinary" : "binary";
                        c.Len = max == 0xFFFF ? -1 : uni ? max / 2 : max;
                        byte[] b;
                        if (max == 0xFFFF) b = ReadPlp(r);
                        else { ushort len = r.ReadUInt16(); b = len == 0xFFFF ? null : r.ReadBytes(len); }
                        if (b == null) return DBNull.Value;
                        if (!chars) return b;
                        return (uni ? Encoding.Unicode : Session.Ansi).GetString(b);
                    }
                case 0x63: case 0x23: case 0x22:
                    {
                        r.ReadInt32(); if (t != 0x22) r.ReadBytes(5);
                        c.Type = t == 0x63 ? "ntext" : t == 0x23 ? "text" : "image";
                        int len = r.ReadInt32(); if (len == -1) return DBNull.Value;
                        byte[] b = r.ReadBytes(len);
                        if (t == 0x22) return b;
                        return (t == 0x63 ? Encoding.Unicode : Session.Ansi).GetString(b);
                    }
            }
            throw new SqlError(50000, "Unsupported parameter type 0x" + t.ToString("X2"));
        }

        static object ReadVal(BinaryReader r, byte t, int max, int len, int scale, Col c)
        {
            switch (t)
            {
                case 0x26: c.Type = max == 1 ? "tinyint" : max == 2 ? "smallint" : max == 8 ? "bigint" : "int"; break;
                case 0x68: c.Type = "bit"; break;
                case 0x6D: c.Type = max == 4 ? "real" : "float"; break;
                case 0x6E: c.Type = "money"; break;
                case 0x6F: c.Type = "datetime"; break;
                case 0x24: c.Type = "uniqueidentifier"; break;
            }
            if (len == 0) return DBNull.Value;
            byte[] b = r.ReadBytes(len);
            switch (t)
            {
                case 0x26: return len == 1 ? (object)b[0] : len == 2 ? (object)BitConverter.ToInt16(b, 0) : len == 4 ? (object)BitConverter.ToInt32(b, 0) : BitConverter.ToInt64(b, 0);
                case 0x68: return b[0] != 0;
                case 0x6D: return len == 4 ? (object)BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                case 0x6E: return len == 4 ? BitConverter.ToInt32(b, 0) / 10000m : (((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4)) / 10000m;
                case 0x6F:
                    if (len == 4) return Base1900.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
                    return Base1900.AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) / 0.3));
                case 0x24: return new Guid(b);
            }
            return DBNull.Value;
        }
    }
}
