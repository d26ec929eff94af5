/*
 * Captures payment for a web store order through the central web service. It loads the local order
 * named by OrderId, requires it to carry a GarlavexId, and sends a CaptureOrder request with that
 * id and the tendered amount. The result goes back through a cashier alert placed in the context
 * on success as well as failure. The method returns true only when the service answers Success.
 */
using System;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.RetailFramework.Services
{
    /// <summary>
    /// Process the Web Store payment
    /// </summary>
    public class WebStorePaymentService
    {
        public WebStorePaymentService()
        {
        }
        
        /// <summary>
        /// Execute the behavior
        /// </summary>
        /// <param name="context">
        ///     OrderId
        ///     AmountTendered
        /// </param>
        public bool Execute(EventContext context)
        {
            bool returnValue = false;
            UserAlert alert = new UserAlert();
            alert.Alert = UserAlert.AlertType.Cashier;
            SalesOrder order = BusinessRegistry.Factory.CreateEntity<SalesOrder>();
            try
            {
                int orderId = (int)context.Dictionary["OrderId"];
                decimal amountTendered = (decimal)context.Dictionary["AmountTendered"];

                // An id of 0 skips the Load call. A zero id, a failed load and, below, an order
                // without a GarlavexId all give the same message.
                if(orderId == 0 || order.Load(new BusinessId(orderId)) == false)
                {
                    alert.Message = string.Format("The Order selected is not a Web Store generated order.");
                    context.Dictionary["UserAlert"] = alert;
                    return false;
                }
                if(BusinessId.NullId(order.GarlavexId))
                {
                    alert.Message = string.Format("The Order selected is not a Web Store generated order.");
                    context.Dictionary["UserAlert"] = alert;
                    return false;
                }

                Central centralWS = GlobalRegistry.GetCentralWebService();

                COrderIn centralIn = new COrderIn();
                VSFStatus currentStatus = VSFStatus.GetCurrent();
                // Site id and key come from the current VSFStatus; the action is sent as the enum
                // member's name.
                centralIn.SiteID = currentStatus.SiteId;
                centralIn.SiteKey = currentStatus.SiteKey;
                centralIn.Action = CTRLOrderAction.CaptureOrder.ToString();

                centralIn.OrderID = order.GarlavexId.Value;
                centralIn.Total = amountTendered;

                // A null reply is reported as the server being unreachable. Otherwise a missing
                // TransInfo becomes an empty string before it goes into the message.
                COrderOut centralOut = centralWS.ProcessOrder(centralIn);

                if (centralOut != null)
                {
                    string transInfo;
                    if (centralOut.TransInfo != null)
                    {
                        transInfo = centralOut.TransInfo;
                    }
                    else
                    {
                        transInfo = "";
                    }

                    if (centralOut.ResultCode != CTRLResult.Success)
                    {
                        alert.Message = string.Format("Result:{0} - Id={1}", transInfo, centralIn.OrderID.ToString());
                    }
                    else
                    {
                        // On success the message is the service's TransInfo with two leading
                        // spaces.
                        alert.Message = string.Format("  {0}", transInfo);
                        
                        returnValue = true;
                    }
                    context.Dictionary["UserAlert"] = alert;
                }
                else
                {
                    alert.Message = string.Format("Unable to call server. Id={0}", centralIn.OrderID.ToString());
                    context.Dictionary["UserAlert"] = alert;
                }
            }
            catch(Exception ex)
            {
                // Any exception, including a bad cast of a context value or a failure while
                // calling the service, returns false with an Error= alert.
                alert.Message = string.Format("Error={0}", ex.Message);
                context.Dictionary["UserAlert"] = alert;
            }
            return returnValue;
        }
    }
}
