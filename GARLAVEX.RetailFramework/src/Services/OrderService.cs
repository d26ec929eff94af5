using System;
using System.IO;
using System.Xml.XPath;
using System.Text;

using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Services
{
    public class OrderService : ServiceBase
    {
        /// <summary>
        /// Serializes an order object to a string.
        /// </summary>
        public string SerializeOrder(SalesOrder order)
        {
            SalesOrderDTO sync = new SalesOrderDTO(DTOPurpose.Payload);

            StringBuilder xmlSB = new StringBuilder();
            using (StringWriter schemaWriter = new StringWriter(xmlSB))
            {
                sync.BeginSerialization(schemaWriter, System.TimeSpan.Zero, null); 
                sync.SerializeObject(order);
                sync.EndSerialization(); 
            }

            return xmlSB.ToString();
        }

        /// <summary>
        /// Sets the order properties used to calculate shipping/oculd be used by other central compute type things too.
        /// </summary>
        private void SetOrderParameters(CShipOptionsIn request, SalesOrder order)
        {
            string xml = SerializeOrder(order);

            XPathDocument doc = new XPathDocument(new StringReader(xml));

            XPathNavigator nav = doc.CreateNavigator();
            request.Receiver = GetReceiver(nav);
            request.Items = GetItems(nav);
        }

        /// <summary>
        /// Gets the items list from the passed in order.
        /// </summary>
        private string GetItems(XPathNavigator nav)
        {
            XPathNodeIterator it = nav.Select("/SalesOrders/SalesOrder/Items");
            it.MoveNext();

            string xml = it.Current.OuterXml;
            return xml;

        }

        /// <summary>
        /// Gets the receiver node from the order xml
        /// </summary>
        private string GetReceiver(XPathNavigator nav)
        {
            XPathNodeIterator it = nav.Select("/SalesOrders/SalesOrder/Receiver");
            it.MoveNext();

            string xml = it.Current.OuterXml;
            return xml;
        }


        /// <summary>
        /// Syncs an order to the web server. This is
        /// analogous to the client sync function but
        /// synchronizes a single order without update or download.
        /// </summary>
        public void SubmitOrder(string cashierName, SalesOrder order)
        {
            //only the sales order service supports the dto.
            string payload = SerializeObject(new SalesOrderDTO(DTOPurpose.Payload), order);


            CSiteOpIn opIn = CreateSiteOperation("Import_Entity");
            opIn.Owner = cashierName;
            opIn.Payload = payload;
            opIn.Params = "/Entity:SalesOrder /Format:SalesOrders /Action:Update";

            Central central = GlobalRegistry.GetCentralWebService();
            CSiteOpOut ret = central.ProcessOp(opIn);

            // After we sync up a new order it will assign an garlavex central order id to the order.
            // Update the original order object to have this id so it can be synced back to the terminal.

            if (ret.m_Status == CTRLOpState.OperationPassed.ToString())
            {
                XPathDocument doc = new XPathDocument(new StringReader(ret.Payload));
                XPathNavigator nav = doc.CreateNavigator();

                if (BusinessId.NullId(order.GarlavexId))
                {
                    int id = int.Parse(GetNodeSingleValue(nav, "/SalesOrders/SalesOrder/Id"));
                    order.GarlavexId = new BusinessId(id);
                }

                if (order.Packages.Count > 0)
                {
                    XPathNodeIterator it = nav.Select("/SalesOrders/SalesOrder/Packages/Package");
                    while (it.MoveNext())
                    {
                        XPathNavigator packNav = it.Current;
                        string packId = GetNodeSingleValue(packNav, "RemoteId");
                        if (string.IsNullOrEmpty(packId))
                        {
                            Logger.LogWarning(LogCategory.Central, "OrderService.SubmitOrder", "Package for order {0} is missing a global id.", order.GarlavexId);
                            // Remote Id is missign, we cannot udpate the package because we do not know which one it is
                        }
                        else
                        {
                            // parse is safer than convert which throws
                            string sid = GetNodeSingleValue(packNav, "Id");
                            int id = 0;
                            if (int.TryParse(sid, out id))
                            {
                                bool found = false;
                                foreach (ShipPackage package in order.Packages)
                                {
                                    if (package.GlobalId == new BusinessString(packId))
                                    {
                                        package.GarlavexId = new BusinessId(id);
                                        found = true;
                                        break;
                                    }
                                }
                                if (found)
                                {
                                    // This is not an error condition
                                    Logger.LogTrace(LogCategory.Central, LogTraceLevel.Basic, "OrderService.SubmitOrder", "Package {0} for order {1} was updated with evtid {2}.", packId, order.GarlavexId, id);
                                }
                                else
                                {
                                    Logger.LogWarning(LogCategory.Central, "OrderService.SubmitOrder", "Package {0} for order {1} is missing garlavex id.", packId, order.GarlavexId);
                                    // Garlavex PackId is missing, we cannot udpate the package because we do not know which one it is
                                }
                            }
                            else
                            {
                                Logger.LogWarning(LogCategory.Central, "OrderService.SubmitOrder", "Package {0} for order {1} is missing garlavex id.", packId, order.GarlavexId);
                                // Garlavex PackId is missing, we cannot udpate the package because we do not know which one it is
                            }
                        }
                    }
                }
            }
            else
            {
                string reason = null;
                if (ret.Payload != null)
                {
                    XPathDocument doc = new XPathDocument(new StringReader(ret.Payload));
                    XPathNavigator nav = doc.CreateNavigator();
                    reason = GetNodeSingleValue(nav, "/SalesOrders/SalesOrder/Reason");
                }
                string emsg = "Error submitting order. BeldaVex Director failed the operation.";
                if (reason != null)
                {
                    emsg = emsg + "  Reason: " + reason;
                }
                throw new VSFApplicationException(emsg);

            }
        }

        private static COrderOut ProcessOrder(COrderIn orderIn)
        {
            try
            {
                Central service = GlobalRegistry.GetCentralWebService();
                COrderOut orderOut = service.ProcessOrder(orderIn);

                if (orderOut == null)
                {
                    string msgErrNull = string.Format("BeldaVex ProcessOrder web service call failed for Order ID '{0}'.  Server returned NULL for action {1}.", orderIn.OrderID, orderIn.Action);
                    Logger.LogError(LogCategory.Central, "OrderService.ProcessOrder", msgErrNull);
                    throw new VSFApplicationException(msgErrNull);
                }

                string strTransInfo = (orderOut.TransInfo == null ? "{NullTransInfo}" : "Info = " + orderOut.TransInfo);

                if (orderOut.ResultCode != CTRLResult.Success)
                {
                    string msgErr = string.Format("BeldaVex ProcessOrder web service failed for Order ID '{0}'. Server returned ResultCode = {1} for action {2}. {3}", orderIn.OrderID, orderOut.ResultCode, orderIn.Action, strTransInfo);
                    Logger.LogError(LogCategory.Central, "OrderService.ProcessOrder", msgErr);
                    throw new VSFApplicationException(msgErr);
                }

                return orderOut;
            }
            catch (VSFApplicationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (ex is System.Net.WebException)
                {
                    System.Net.WebException ex2 = (System.Net.WebException)ex;
                    Logger.LogError(LogCategory.Central, "OrderService.ProcessOrder", "Web exception message: '{0}' for action {1} on Order ID {2}", ex2.Message, orderIn.Action, orderIn.OrderID);
                    throw new VSFApplicationException(string.Format("Unable to connect to BeldaVex servers (Action = {0}) for Order ID {1}.\nIf problem persists, please contact BeldaVex Support.", orderIn.Action, orderIn.OrderID), ex2);
                }

                Logger.LogError(LogCategory.Central, string.Format("OrderService.ProcessOrder with action {0}", orderIn.Action), "Exception message: '{0}' for action {1} on Order ID {2}", ex.Message, orderIn.Action, orderIn.OrderID);
                throw new VSFApplicationException(string.Format("Unable to connect to BeldaVex servers (Action = {0}) for Order ID {1}.\nIf problem persists, please contact BeldaVex Support.", orderIn.Action, orderIn.OrderID), ex);
            }
        }

        /// <summary>
        /// Marks a central web order as complete.
        /// </summary>
        public void MarkOrderAsComplete(int orderId)
        {
            COrderIn orderIn = new COrderIn();

            VSFStatus status = VSFStatus.GetCurrent();
            orderIn.AccessKey = status.AccessKey;
            orderIn.OrderID = orderId;  
            orderIn.Action = CTRLOrderAction.CaptureOrder.ToString();
            orderIn.SiteKey = status.SiteKey;
            orderIn.SiteID = status.SiteId;

            ProcessOrder(orderIn);
        }

        /// <summary>
        /// Marks a central web order as shipped.
        /// </summary>
        /// <remarks>Please note that all information about the package need to be set before calling this function</remarks>
        public void MarkOrderAsShipped(SalesOrder order, BusinessId packageId)
        {
            COrderIn orderIn = new COrderIn();

            VSFStatus status = VSFStatus.GetCurrent();
            orderIn.AccessKey = status.AccessKey;
            orderIn.OrderID = (int)order.GarlavexId;  
            orderIn.Action = CTRLOrderAction.OrderShipped.ToString();
            orderIn.SiteKey = status.SiteKey;
            orderIn.SiteID = status.SiteId;
            orderIn.PackageID = (int)packageId;
            orderIn.TrackingNum = (string)order.ShipTrackingNumber;
            ProcessOrder(orderIn);
        }

        public void MarkOrderStatus(BusinessId orderGarlavexId, CTRLOrderAction action)
        {
            COrderIn orderIn = new COrderIn();

            VSFStatus status = VSFStatus.GetCurrent();
            orderIn.AccessKey = status.AccessKey;
            orderIn.OrderID = (int)orderGarlavexId;
            orderIn.Action = action.ToString();
            orderIn.SiteKey = status.SiteKey;
            orderIn.SiteID = status.SiteId;
            ProcessOrder(orderIn);
        }

        public void MarkOrderAsProblem(BusinessId orderGarlavexId, string problemType, string problemInfo)
        {
            COrderIn orderIn = new COrderIn();

            VSFStatus status = VSFStatus.GetCurrent();
            orderIn.AccessKey = status.AccessKey;
            orderIn.OrderID = (int)orderGarlavexId;
            orderIn.Action = CTRLOrderAction.ProblemOrder.ToString();
            orderIn.SiteKey = status.SiteKey;
            orderIn.SiteID = status.SiteId;

            orderIn.ProblemType = problemType;
            orderIn.ProblemHtml = problemInfo;

            ProcessOrder(orderIn);
        }

        public void MarkOrderAsCancelled(BusinessId orderGarlavexId)
        {
            COrderIn orderIn = new COrderIn();

            VSFStatus status = VSFStatus.GetCurrent();
            orderIn.AccessKey = status.AccessKey;
            orderIn.OrderID = (int)orderGarlavexId;
            orderIn.Action = CTRLOrderAction.CancelOrder.ToString();
            orderIn.SiteKey = status.SiteKey;
            orderIn.SiteID = status.SiteId;
            ProcessOrder(orderIn);
        }


        /// <summary>
        /// Gets the pickup orders for a customer
        /// <remarks>When a cashier attaches a customer to the context, any pickup orders that are available 
        /// are checked by calling this function.</remarks> 
        /// </summary>
        /// <param name="customerId">the garlavex id of the customer to check orders for</param>
        public CSiteOpOut GetPickupOrders(BusinessId customerId)
        {
            CSiteOpIn opIn = CreateSiteOperation("Export_Entity");
            opIn.Params = "/Entity:SalesOrder /Format:SalesOrders /Action:Custom /Values:OrderPickups,CustomerID=" + customerId.Value;

            Central service = GlobalRegistry.GetCentralWebService();
            DateTime startTime = System.DateTime.Now;
            CSiteOpOut opOut = service.ProcessOp(opIn);

            Logger.LogTrace(LogCategory.Central, LogTraceLevel.Basic, "OrderService.GetPickupOrders", "ProcessOp took {0} seconds", System.DateTime.Now.Subtract(startTime));
            return opOut;
        }

        /// <summary>
        /// Pickup an order and mark complete.
        /// Note: doesn't use the common process order call because we need this to return an actual order.
        /// </summary>
        /// <param name="orderId">garlavex central order id</param>
        /// <param name="comment">any comment about the pickup</param>
        public COrderOut PickupOrder(BusinessId orderId, BusinessString comment)
        {
            COrderIn orderIn = new COrderIn();

            VSFStatus status = VSFStatus.GetCurrent();
            orderIn.AccessKey = status.AccessKey;
            orderIn.OrderID = (int)orderId;
            orderIn.Action = CTRLOrderAction.OrderPickup.ToString();
            orderIn.SiteKey = status.SiteKey;
            orderIn.SiteID = status.SiteId;
            orderIn.PackageID = 0;
            orderIn.Note = (string)comment;
            COrderOut orderOut = ProcessOrder(orderIn);
            return orderOut;
        }

        /// <summary>
        /// Specific entry point for finalizing a web store order by updating the status on the central server.
        /// </summary>
        /// <remarks>This only functions for for orders originating on the central server.</remarks>
        public void FinalizeWebStoreOrder(int orderId, decimal amountTendered)
        {
            SalesOrder so = BusinessRegistry.Factory.CreateEntity<SalesOrder>();
            try
            {
                if (orderId == 0 || !so.Load(new BusinessId(orderId)))
                {
                    throw new VSFApplicationException("This order did not originate from BeldaVex director and cannot be processed using the WebStore tender type.");
                }
                if (BusinessId.NullId(so.GarlavexId))
                {
                    throw new VSFApplicationException("This order did not originate from BeldaVex director and cannot be processed using the WebStore tender type.");
                }

                GlobalRegistry.GetCentralWebService();
                COrderIn orderIn = new COrderIn();

                VSFStatus status = VSFStatus.GetCurrent();
                orderIn.AccessKey = status.AccessKey;
                orderIn.SiteID = status.SiteId;
                orderIn.SiteKey = status.SiteKey;
                orderIn.Action = CTRLOrderAction.CaptureOrder.ToString();
                orderIn.OrderID = so.GarlavexId.Value;
                orderIn.Total = amountTendered;
                ProcessOrder(orderIn);
            }
            catch (Exception ex)
            {
                Logger.LogException(LogCategory.Orders, ex, "OrderService.FinalizeWebStoreOrder");
                throw;
            }

        }

        public void CalculateDiscounts(SalesOrder order)
        {
            COrderIn orderIn = new COrderIn();
            VSFStatus status = VSFStatus.GetCurrent();

            orderIn.AccessKey = status.AccessKey;
            orderIn.OrderID = (int)order.GarlavexId;
            orderIn.Action = GARLAVEX.RetailFramework.CentralWebService.CTRLOrderAction.ComputeOrder.ToString();
            orderIn.SiteKey = status.SiteKey;
            orderIn.SiteID = status.SiteId;

            ProcessOrder(orderIn);
        }
    }
}
