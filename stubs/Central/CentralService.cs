// Stands in for the central web service (CentralV18/Central.asmx): the web methods the framework's
// proxy (GARLAVEX.RetailFramework CentralWebService/Central.cs) calls, with its parameter names, on the framework's own
// C* types. Each answer is computed from the request and the state in the data folder (State.cs).
using System;
using System.IO;
using System.Linq;
using System.Web.Services;
using System.Xml;
using GARLAVEX.RetailFramework.CentralWebService;
using static GARLAVEX.Stubs.Central.Files;

namespace GARLAVEX.Stubs.Central
{
    [WebService(Namespace = GARLAVEX.RetailFramework.CentralWebService.Central.XmlNamespace)]
    public class CentralService : WebService
    {
        static readonly object Gate = new object();
        const string Passed = "OperationPassed", Failed = "OperationFailed", Approved = "TransmitApproved";

        [WebMethod]
        public CRegOut Register(CRegIn regIn)
        {
            DateTime start = DateTime.Now;
            lock (Gate)
            {
                Record("Register", regIn);
                State s = State.Load();
                var o = new CRegOut { ResultCode = CTRLResult.Success };
                BrokerRecord b = regIn.BrokerID != 0 ? s.Broker(regIn.BrokerID)
                    : s.Brokers.FirstOrDefault(x => x.SiteID == regIn.SiteID && !string.IsNullOrEmpty(regIn.RemoteID) && x.RemoteID == regIn.RemoteID);
                if (regIn.BrokerID != 0 && (b == null || b.SiteID != regIn.SiteID)) o.ResultCode = CTRLResult.BrokerMismatch;
                else
                {
                    if (b == null) s.Brokers.Add(b = new BrokerRecord { Id = s.NextBroker++, SiteID = regIn.SiteID, BrokerKey = Guid.NewGuid().ToString("N") });
                    b.SiteKey = regIn.SiteKey; b.RemoteID = regIn.RemoteID; b.BrokerCode = regIn.BrokerCode;
                    b.Machine = regIn.SourceMachine; b.Version = regIn.BrokerVersion;
                    b.AccessKey = string.IsNullOrEmpty(regIn.AccessKey) ? Guid.NewGuid().ToString("N") : regIn.AccessKey;
                    o.BrokerID = b.Id; o.BrokerKey = b.BrokerKey; o.AccessKey = b.AccessKey;
                    o.ThrottleActive = Settings.Throttles[0]; o.ThrottleNormal = Settings.Throttles[1]; o.ThrottleControl = Settings.Throttles[2];
                    o.FTPServer = Settings.FtpHost; o.FTPPort = Settings.FtpPort; o.FTPUsername = Settings.FtpUser; o.FTPPassword = Settings.FtpPassword;
                    s.Save();
                }
                o.CentralTime = Now();
                o.ProcessTime = (int)(DateTime.Now - start).TotalMilliseconds;
                return o;
            }
        }

        /// <summary>DoCheckIn when control requests, outbox files or operations wait for the broker.</summary>
        [WebMethod]
        public CTRLControl Control(int brokerID)
        {
            lock (Gate)
            {
                State s = State.Load();
                bool waiting = File.Exists(RequestsFile(brokerID)) || Directory.GetFiles(Path.Combine(Settings.Data, "outbox")).Length > 0
                    || s.Ops.Any(x => x.Broker == brokerID && !x.Closed);
                Record("Control", brokerID + " -> " + (waiting ? "DoCheckIn" : "ContinueFast"));
                return waiting ? CTRLControl.DoCheckIn : CTRLControl.ContinueFast;
            }
        }

        [WebMethod]
        public CCheckOut Checkpoint(CCheckIn checkIn)
        {
            DateTime start = DateTime.Now;
            lock (Gate)
            {
                Record("Checkpoint", checkIn);
                State s = State.Load();
                BrokerRecord b = s.Broker(checkIn.BrokerID);
                var o = new CCheckOut { ResultCode = Check(b, checkIn.BrokerKey, checkIn.AccessKey), SiteOps = new CSiteOp[0] };
                if (o.ResultCode == CTRLResult.Success)
                {
                    TakeOutbox(s);
                    b.LastCheckIn = Now(); b.Mode = checkIn.BrokerMode.ToString();
                    foreach (CSiteOp req in checkIn.SiteOps ?? new CSiteOp[0])
                        if (req != null && req.OperationID == 0) Open(s, b.Id, req);
                    o.Requests = TakeRequests(b.Id);
                    o.SyncCnt = Enumerable.Repeat(s.Generation, Enum.GetValues(typeof(CTRLSyncItem)).Length).ToArray();
                    if (checkIn.ReturnOps) o.SiteOps = s.Ops.Where(x => x.Broker == b.Id && !x.Closed).Select(x => x.Op).ToArray();
                    s.Save();
                }
                o.CentralTime = Now();
                o.ProcessTime = (int)(DateTime.Now - start).TotalMilliseconds;
                return o;
            }
        }

        [WebMethod]
        public CTRLResult ConfirmOps(CConfirm confirm)
        {
            lock (Gate)
            {
                Record("ConfirmOps", confirm);
                State s = State.Load();
                BrokerRecord b = s.Broker(confirm.BrokerID);
                CTRLResult result = Check(b, confirm.BrokerKey, confirm.AccessKey);
                if (result != CTRLResult.Success) return result;
                foreach (CSetOp set in confirm.SetOps ?? new CSetOp[0])
                {
                    OpRecord r = s.Ops.FirstOrDefault(x => x.Broker == b.Id && x.Op.OperationID == set.OperationID);
                    if (r == null) { result = CTRLResult.DataErr; continue; }
                    if (set.Status == CTRLSetStatus.Status_Close.ToString()) r.Closed = true;
                    else if (set.Status == CTRLSetStatus.Status_Requeue.ToString()) r.Op.State = r.Op.Operation.StartsWith("Import") ? Approved : Passed;
                    else if (!set.Success) r.Op.State = Failed;
                    else
                    {
                        r.Op.State = Passed;
                        if (r.Op.Operation == "Import_Entity")
                            try
                            {
                                int n;
                                XmlDocument res = Results(s, ReadDto(FtpPath(r.Op.PayloadPath)), r.Entity, Params(r.Op.Params).Param("Action") == "Delete", out n);
                                File.WriteAllText(FtpPath(r.Op.ResultsPath), res.OuterXml);
                                r.Op.Records = n;
                            }
                            catch (Exception ex) { r.Op.State = Failed; Record("ConfirmOps", "operation " + r.Op.OperationID + " failed: " + ex.Message); }
                    }
                }
                s.Save();
                return result;
            }
        }

        [WebMethod]
        public CSiteOpOut ProcessOp(CSiteOpIn siteOp)
        {
            lock (Gate)
            {
                Record("ProcessOp", siteOp);
                State s = State.Load();
                BrokerRecord b = s.Broker(siteOp.BrokerID);
                var o = new CSiteOpOut { Operation = siteOp.Operation, Params = siteOp.Params, ResultCode = Check(b, siteOp.BrokerKey, siteOp.AccessKey), Status = Failed };
                if (o.ResultCode != CTRLResult.Success) return o;
                var p = Params(siteOp.Params);
                string entity = p.Param("Entity"), action = p.Param("Action");
                o.OperationID = s.NextOp++;
                try
                {
                    if (siteOp.Operation == "Import_Entity")
                    {
                        var doc = new XmlDocument { XmlResolver = null };
                        doc.LoadXml(siteOp.Payload);
                        int n;
                        o.Payload = Results(s, doc, entity, action == "Delete", out n).OuterXml;
                        o.Status = Passed;
                        o.Comment = n + " entities";
                    }
                    else if (siteOp.Operation == "Export_Entity" && action == "Lookup")
                    {
                        string file = Path.Combine(Settings.Data, "entities", entity ?? "", p.Param("KeyID") + ".xml");
                        if (File.Exists(file)) { o.Payload = File.ReadAllText(file); o.Status = Passed; }
                        else o.Comment = entity + " " + p.Param("KeyID") + " not found";
                    }
                    else if (siteOp.Operation == "Export_Entity" && action == "Custom")
                    {
                        o.Payload = Query(entity, p.Param("Values"));
                        o.Status = Passed;
                    }
                    else o.Comment = "unsupported operation " + siteOp.Operation + " " + siteOp.Params;
                }
                catch (Exception ex) { o.Comment = ex.Message; }
                s.Ops.Add(new OpRecord { Broker = b.Id, Entity = entity, Closed = true, Op = new CSiteOp { OperationID = o.OperationID, Operation = siteOp.Operation, Params = siteOp.Params, State = o.Status } });
                s.Save();
                return o;
            }
        }

        [WebMethod]
        public CTRLResult ProcessResults(CResultInfo resultInfo)
        {
            lock (Gate)
            {
                Record("ProcessResults", resultInfo);
                State s = State.Load();
                BrokerRecord b = s.Broker(resultInfo.BrokerID);
                CTRLResult r = Check(b, resultInfo.BrokerKey, resultInfo.AccessKey);
                return r != CTRLResult.Success ? r : s.Ops.Any(x => x.Broker == b.Id && x.Op.OperationID == resultInfo.OperationID) ? CTRLResult.Success : CTRLResult.DataErr;
            }
        }

        [WebMethod]
        public COrderOut ProcessOrder(COrderIn orderIn)
        {
            lock (Gate)
            {
                Record("ProcessOrder", orderIn);
                var o = new COrderOut { OrderID = orderIn.OrderID };
                if (!Enum.IsDefined(typeof(CTRLOrderAction), orderIn.Action ?? "")) { o.ResultCode = CTRLResult.DataErr; o.TransInfo = "Unknown action " + orderIn.Action; }
                else if (orderIn.OrderID <= 0) { o.ResultCode = CTRLResult.DataErr; o.TransInfo = "No order id"; }
                else
                {
                    o.ResultCode = CTRLResult.Success;
                    string stored = Path.Combine(Settings.Data, "entities", "SalesOrder", orderIn.OrderID + ".xml");
                    if (orderIn.Action == "OrderPickup" && File.Exists(stored))
                    {
                        var doc = new XmlDocument { XmlResolver = null };
                        doc.Load(stored);
                        var ship = doc.SelectSingleNode("/*/SalesOrder/ShipStatus");
                        if (ship != null) { ship.InnerText = "PickedUp"; doc.Save(stored); }
                    }
                    o.TransInfo = string.Format("{0} order {1}", orderIn.Action, orderIn.OrderID)
                        + (orderIn.Total != 0 ? string.Format(" total {0:0.00}", orderIn.Total) : "")
                        + (string.IsNullOrEmpty(orderIn.TrackingNum) ? "" : " tracking " + orderIn.TrackingNum);
                }
                o.m_ResultCode = o.ResultCode;
                return o;
            }
        }

        [WebMethod]
        public CGiftCardOut ProcessGiftCard(CGiftCardIn giftCardIn)
        {
            lock (Gate)
            {
                string card = (giftCardIn.GiftCardNumber ?? "").TrimEnd('=');
                Record("ProcessGiftCard", string.Format("{0} {1:0.00} card ...{2} site {3}", giftCardIn.Action, giftCardIn.TotalAmount, card.Length > 4 ? card.Substring(card.Length - 4) : card, giftCardIn.SiteID));
                State s = State.Load();
                string had = State.Get(s.GiftCards, card);
                decimal balance = had == null ? 0 : decimal.Parse(had, System.Globalization.CultureInfo.InvariantCulture);
                var o = new CGiftCardOut { CustomerID = giftCardIn.CustomerID, ResultCode = CTRLResult.Success };
                if (card.Length == 0 || (had == null && giftCardIn.Action != "Activate")) { o.ResultCode = CTRLResult.DataErr; o.TransInfo = "Card not active"; }
                else if (giftCardIn.Action == "Activate" || giftCardIn.Action == "Credit") balance += giftCardIn.TotalAmount;
                else if (giftCardIn.Action == "Debit" && balance >= giftCardIn.TotalAmount) balance -= giftCardIn.TotalAmount;
                else if (giftCardIn.Action != "Balance") { o.ResultCode = CTRLResult.DataErr; o.TransInfo = giftCardIn.Action == "Debit" ? "Insufficient balance" : "Unknown action " + giftCardIn.Action; }
                if (o.ResultCode == CTRLResult.Success)
                {
                    State.Put(s.GiftCards, card, balance.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    o.TransID = o.TransCode = "G" + s.NextTrans++;
                    o.TransInfo = string.Format("{0} {1:0.00}, balance {2:0.00}", giftCardIn.Action, giftCardIn.TotalAmount, balance);
                    s.Save();
                }
                o.Balance = balance;
                return o;
            }
        }

        [WebMethod]
        public CCreditCardOut ProcessCreditCard(CCreditCardIn creditCardIn)
        {
            lock (Gate)
            {
                string number = creditCardIn.CreditCardNumber ?? "";
                Record("ProcessCreditCard", string.Format("{0} {1:0.00} card ...{2} trans {3} site {4}", creditCardIn.Action, creditCardIn.TotalAmount,
                    number.Length > 4 ? number.Substring(number.Length - 4) : number, creditCardIn.TransID, creditCardIn.SiteID));
                State s = State.Load();
                var o = new CCreditCardOut { CustomerID = creditCardIn.CustomerID, CreditCardKey = creditCardIn.CreditCardKey, ResultCode = CTRLResult.DataErr };
                if (creditCardIn.Action == "Charge")
                {
                    if (creditCardIn.TotalAmount <= 0 || !Luhn(number)) o.TransInfo = "Declined: invalid card number or amount";
                    else o.ResultCode = CTRLResult.Success;
                }
                else if (creditCardIn.Action == "Cancel" || creditCardIn.Action == "Credit")
                {
                    if (State.Get(s.Charges, creditCardIn.TransID ?? "") == null) o.TransInfo = "Unknown transaction " + creditCardIn.TransID;
                    else o.ResultCode = CTRLResult.Success;
                }
                else o.TransInfo = "Unknown action " + creditCardIn.Action;
                if (o.ResultCode == CTRLResult.Success)
                {
                    o.TransID = o.TransCode = "C" + s.NextTrans++;
                    State.Put(s.Charges, o.TransCode, creditCardIn.Action + " " + creditCardIn.TotalAmount.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    o.TransInfo = string.Format("{0} {1:0.00} approved", creditCardIn.Action, creditCardIn.TotalAmount);
                    s.Save();
                }
                return o;
            }
        }

        /// <summary>No discount programs run here: the order comes back as sent, discount 0.</summary>
        [WebMethod]
        public CDiscountOut ProcessDiscounts(CDiscountIn discountIn)
        {
            lock (Gate)
            {
                Record("ProcessDiscounts", discountIn);
                bool ok = !string.IsNullOrEmpty(discountIn.OrderInfo) && !string.IsNullOrEmpty(discountIn.OrderItems);
                return new CDiscountOut { ResultCode = ok ? CTRLResult.Success : CTRLResult.DataErr, Discount = 0, OrderInfo = discountIn.OrderInfo, OrderItems = discountIn.OrderItems };
            }
        }

        [WebMethod]
        public CDiscountTransOut DiscountTrans(CDiscountTransIn transIn)
        {
            lock (Gate)
            {
                Record("DiscountTrans", transIn);
                var o = new CDiscountTransOut { ResultCode = transIn.ItemTrans != null && transIn.ItemTrans.Length > 0 ? CTRLResult.Success : CTRLResult.DataErr, CustomerID = transIn.CustomerID };
                if (o.ResultCode == CTRLResult.Success && o.CustomerID <= 0 && !string.IsNullOrEmpty(transIn.AccountNum))
                {
                    State s = State.Load();
                    o.CustomerID = s.CentralId("Customer", transIn.AccountNum);
                    s.Save();
                }
                return o;
            }
        }

        /// <summary>Options from shipping.txt in the data folder (ServiceID|Carrier|Service|Base|PerItem|TaxGroupID|TaxCode a line), charged per item.</summary>
        [WebMethod]
        public CShipOptionsOut ShippingOptions(CShipOptionsIn shipIn)
        {
            lock (Gate)
            {
                Record("ShippingOptions", shipIn);
                var o = new CShipOptionsOut { ResultCode = CTRLResult.DataErr, ShipOptions = new CShipOptions[0] };
                if (string.IsNullOrEmpty(shipIn.Receiver) || string.IsNullOrEmpty(shipIn.Items)) return o;
                var items = new XmlDocument { XmlResolver = null };
                items.LoadXml(shipIn.Items);
                int count = Math.Max(1, items.DocumentElement.ChildNodes.OfType<XmlElement>().Count());
                string file = Path.Combine(Settings.Data, "shipping.txt");
                var c = System.Globalization.CultureInfo.InvariantCulture;
                o.ShipOptions = (File.Exists(file) ? File.ReadAllLines(file) : new string[0]).Select(l => l.Split('|')).Where(f => f.Length >= 5)
                    .Select(f => new CShipOptions { ServiceID = int.Parse(f[0]), Carrier = f[1], Service = f[2], Charge = decimal.Parse(f[3], c) + count * decimal.Parse(f[4], c),
                        TaxGroupID = f.Length > 5 ? int.Parse(f[5]) : 0, TaxCode = f.Length > 6 ? f[6] : null, TaxShipping = f.Length > 6 }).ToArray();
                o.ResultCode = CTRLResult.Success;
                return o;
            }
        }

        [WebMethod]
        public CComplianceOut ShippingCompliance(CComplianceIn complianceIn)
        {
            lock (Gate)
            {
                Record("ShippingCompliance", complianceIn);
                bool known = Enum.IsDefined(typeof(CTRLComplianceAction), complianceIn.Action ?? "");
                bool passed = known && complianceIn.OrderID > 0;
                return new CComplianceOut { ResultCode = known ? CTRLResult.Success : CTRLResult.DataErr, OrderID = complianceIn.OrderID, Passed = passed,
                    StatusMsg = passed ? "Order " + complianceIn.OrderID + " may be " + (complianceIn.Action == "OrderShipped" ? "shipped" : "captured") : "Order not compliant",
                    Problems = passed ? "" : (known ? "No order id" : "Unknown action " + complianceIn.Action), ShipAlerts = "" };
            }
        }

        /// <summary>
        /// "/Values:Query,Name=value,..." on an entity: its stored entities (entities/Entity) whose
        /// elements match every Name=value, under the DTO's root element. OrderPickups also needs
        /// a pickup site on the order, not yet picked up (ProcessOrder OrderPickup).
        /// </summary>
        static string Query(string entity, string values)
        {
            string[] parts = (values ?? "").Split(',');
            var filters = parts.Skip(1).Select(v => v.Split('=')).Where(kv => kv.Length == 2).ToList();
            if (parts[0] == "OrderPickups") { filters.Add(new[] { "PickupSiteId", null }); filters.Add(new[] { "ShipStatus", "Open" }); }
            string dir = Path.Combine(Settings.Data, "entities", entity ?? ""), root = RootElement(entity);
            var found = new System.Text.StringBuilder();
            foreach (string file in Directory.Exists(dir) ? Directory.GetFiles(dir, "*.xml").OrderBy(f => f) : Enumerable.Empty<string>())
            {
                var doc = new XmlDocument { XmlResolver = null };
                doc.Load(file);
                root = doc.DocumentElement.Name;
                var e = doc.DocumentElement.FirstChild as XmlElement;
                Func<string, string> value = name => e.ChildNodes.OfType<XmlElement>().Where(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase))
                    .Select(c => c.InnerText).FirstOrDefault();
                if (e != null && filters.All(f => value(f[0]) != null && (f[1] == null ? value(f[0]).Trim('0', ' ').Length > 0 : value(f[0]) == f[1])))
                    found.Append(e.OuterXml);
            }
            return "<" + root + ">" + found + "</" + root + ">";
        }

        static CTRLResult Check(BrokerRecord b, string brokerKey, string accessKey)
        {
            if (b == null || b.BrokerKey != brokerKey) return CTRLResult.BrokerMismatch;
            return string.IsNullOrEmpty(b.AccessKey) || b.AccessKey == accessKey ? CTRLResult.Success : CTRLResult.BadAccessKey;
        }

        static string RequestsFile(int brokerId) { return Path.Combine(Settings.Data, "requests", brokerId.ToString()); }

        /// <summary>The control requests queued in requests/brokerId (CTRLRequests names), as CCheckOut.Requests bits; the file is consumed.</summary>
        static int TakeRequests(int brokerId)
        {
            string file = RequestsFile(brokerId);
            if (!File.Exists(file)) return 0;
            int mask = 0;
            foreach (string name in File.ReadAllText(file).Split(new[] { ' ', ',', '\r', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                CTRLRequests r;
                if (Enum.TryParse(name, out r)) mask |= 1 << (int)r;
                else Record("Checkpoint", "unknown control request " + name + " for broker " + brokerId);
            }
            File.Move(file, Path.Combine(Settings.Data, "calls", "requests-" + brokerId + "-" + DateTime.Now.Ticks));
            return mask;
        }

        /// <summary>Each outbox file (Entity[.anything]) goes to the FTP server as a queued Export_Entity operation.</summary>
        static void TakeOutbox(State s)
        {
            string outbox = Path.Combine(Settings.Data, "outbox");
            foreach (string f in Directory.GetFiles(outbox).OrderBy(x => x))
            {
                string name = Path.GetFileName(f);
                var op = new CSiteOp { OperationID = s.NextOp++, Operation = "Export_Entity", State = Passed };
                op.PayloadPath = "central/outbox/" + op.OperationID + "_" + name;
                try { op.Records = PutOnFtp(f, FtpPath(op.PayloadPath)); }
                catch (Exception ex) { Record("Checkpoint", "outbox file " + name + " refused: " + ex.Message); File.Move(f, Path.Combine(outbox, "sent", name + ".bad")); continue; }
                File.Move(f, Path.Combine(outbox, "sent", op.OperationID + "_" + name));
                s.Ops.Add(new OpRecord { Entity = name.Split('.')[0], Source = name, Op = op });
                s.Generation++;
            }
        }

        /// <summary>An operation a broker asks for in its check-in, answered with paths on the FTP server and its first state.</summary>
        static void Open(State s, int broker, CSiteOp req)
        {
            var p = Params(req.Params);
            string entity = p.Param("Entity"), dir = "central/" + broker;
            Directory.CreateDirectory(FtpPath(dir));
            OpRecord queued = req.Operation == "Export_Entity" && p.Param("Action") != "Delete"
                ? s.Ops.FirstOrDefault(x => x.Broker == 0 && x.Entity == entity) : null;
            if (queued != null)
            {
                queued.Broker = broker;
                queued.Op.RemoteKey = req.RemoteKey;
                queued.Op.Params = req.Params;
                queued.Op.ResultsPath = dir + "/" + queued.Op.OperationID + "_" + entity + ".results";
                if (s.Ops.Any(x => x.Broker == 0 && x.Entity == entity)) s.Generation++;  // the broker asks again for the next file
                return;
            }
            var op = new CSiteOp { OperationID = s.NextOp++, RemoteKey = req.RemoteKey, Operation = req.Operation, Params = req.Params };
            string name = dir + "/" + op.OperationID + "_" + (entity ?? p.Param("FileStore") ?? p.Param("Process") ?? "op");
            op.PayloadPath = name + ".xml";
            switch (req.Operation)
            {
                case "Import_Entity": op.State = Approved; op.ResultsPath = name + ".results"; break;
                case "Import_Process": op.State = Approved; break;
                case "Import_FileStore": op.State = Approved; op.PayloadPath = name; Directory.CreateDirectory(FtpPath(name)); break;
                default: op.State = Passed; op.ResultsPath = name + ".results"; break;  // nothing queued here to send: Records = 0
            }
            s.Ops.Add(new OpRecord { Broker = broker, Entity = entity, Op = op });
        }
    }
}
