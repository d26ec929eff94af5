/*
 * Sends a point-of-sale sales order to the central web service for loyalty discount calculation,
 * and reports reward balance changes back to it. ProcessDiscounts first merges duplicate order
 * lines with CompressItems and serializes the order header and lines into payload strings. It then
 * adds site credentials, customer account and total shipping, calls the service, deserializes the
 * returned header and lines, and fills in balance lookup codes from those lines. SubmitBalances
 * builds one timestamped transaction entry per balance and posts them in a single call. Both calls
 * turn a null reply, a non-success result code or any exception into a VSFApplicationException.
 */
using System;
using System.Collections;
using System.Net;
using System.Xml.Serialization;

using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Services
{
    /// <summary>
    /// DiscountService is a client proxy interface that wraps the BeldaVex web services for processing discounts and balances
    /// implemented by the BeldaVex Central servers.  The primary methods are:
    /// - ProcessDiscounts: Calculate loyalty discounts for Sales orders.
    /// - SubmitBalances: Report reward balances to BeldaVex Central.
    /// </summary>
    public class DiscountService : ServiceBase
    {
        #region Web Methods

        /// <summary>
        /// Builds the list sent to the central service. Lines that share a lookup code and full
        /// price, and are either both POS-discounted or both not, are merged into the earliest one.
        /// Lines whose quantity ends at or below zero are then dropped. The merging changes
        /// quantities on clones, not on the items in orderItems.
        /// </summary>
        private void CompressItems(ArrayList orderItems, out ArrayList forCentral)
        {
            // Presizing to the input count is enough, because the copy never grows beyond one
            // clone per input line.
            forCentral = new ArrayList(orderItems.Count);
            //Copy contents
            foreach (OrderLine item in orderItems)
                forCentral.Add(item.Clone());

            //Compress lines for transmission to central
            for (int index = 0; index < forCentral.Count; index++)
            {
                OrderLine left = (OrderLine)forCentral[index];
                // A zero-quantity line is skipped as a merge target. This covers both lines
                // already absorbed by an earlier line and lines that were zero on arrival.
                if (left.QuantityOrdered != 0)
                {
                    for (int jindex = index + 1; jindex < forCentral.Count; jindex++)
                    {
                        OrderLine right = (OrderLine)forCentral[jindex];
                        if (left.LookupCode == right.LookupCode && left.FullPrice == right.FullPrice)
                        {
                            // The POS test keeps POS-discounted lines and other lines apart, so
                            // the two kinds never share a quantity.
                            if ((left.DiscountSource == DiscountSource.POS && right.DiscountSource == DiscountSource.POS) ||
                                (left.DiscountSource != DiscountSource.POS && right.DiscountSource != DiscountSource.POS))
                            {
                                // Example: lines A qty 2 (POS), A qty 3 (POS) and A qty 1
                                // (non-POS) at one price become 5, 0 and 1. The zeroed line is
                                // removed below.
                                left.QuantityOrdered += right.QuantityOrdered;
                                right.QuantityOrdered = new BusinessQuantity(0);
                            }
                        }
                    }
                }
            }
            //Remove items with 0 quantity
            for (int index = forCentral.Count - 1; index >= 0; index--)
            {
                OrderLine line = (OrderLine)forCentral[index];
                // Walking backwards lets RemoveAt run without skipping the element that shifts
                // into the freed slot. Negative quantities are removed here too.
                if (line.QuantityOrdered <= 0)
                    forCentral.RemoveAt(index);
            }
        }

        /// <summary>
        /// The main web service operation for discount processing.  A complete SalesOrder is passed from POS
        /// to BeldaVex Central, which applies the calculated discounts (balance updates) for the customer (loyalty member).
        /// The returned OrderInfo/OrderLine results specify discount amounts and balances used or earned.
        /// </summary>
        public void ProcessDiscounts(string cashierName, SalesOrder order, out OrderInfo info, out ArrayList items)
        {
            // The empty results are what the caller gets when the early return below is taken.
            info = new OrderInfo();
            items = new ArrayList();

            ArrayList forCentral;
            CompressItems(order.OrderLines, out forCentral);
            // No central call is made when nothing is left to send, for example when every line
            // had zero quantity.
            if (forCentral.Count == 0)
                return;

            string orderInfo = SerializeObject(new OrderInfoDTO(DTOPurpose.Payload), order.Info);
            string orderItems = SerializeList(new OrderLineDTO(DTOPurpose.Payload), forCentral);

            Logger.LogTrace(LogCategory.Orders, LogTraceLevel.Debug, "DiscountService.ProcessDiscounts", orderInfo);
            Logger.LogTrace(LogCategory.Orders, LogTraceLevel.Debug, "DiscountService.ProcessDiscounts", orderItems);

            CDiscountIn discountIn = new CDiscountIn();
            // Site id, site key and access key come from the current status and go into every
            // discount request.
            VSFStatus status = VSFStatus.GetCurrent();
            discountIn.AccessKey = status.AccessKey;
            discountIn.SiteID = status.SiteId;
            discountIn.SiteKey = status.SiteKey;
            discountIn.Channel = order.SalesChannel.ToString();

            Customer customer;
            // Customer fields are optional. They stay unset when the order has no customer id or
            // the load returns null.
            if (!BusinessType.IsNull(order.CustomerId))
            {
                customer = BusinessRegistry.Factory.Load<Customer>(order.CustomerId);
                if (customer != null)
                {
                    discountIn.AccountNum = customer.AccountNumber;
                    discountIn.CustomerID = customer.GarlavexId;
                }
            }
            // Shipping is the sum over all packages. Charges of 5.00 and 7.50 send 12.50, and an
            // order with no packages sends 0.
            decimal ship = 0;
            foreach (ShipPackage package in order.Packages)
                ship += package.ShippingCharge;
            discountIn.Shipping = ship;
            discountIn.OrderInfo = orderInfo;
            discountIn.OrderItems = orderItems;

            try
            {
                Central central = GlobalRegistry.GetCentralWebService();
                CDiscountOut discountOut = central.ProcessDiscounts(discountIn);
                if (discountOut == null)
                {
                    // This throw and the one for a bad result code sit inside the try, so the
                    // catch below logs them again and wraps them in a new VSFApplicationException.
                    string text = "BeldaVex ProcessDiscounts web service call failed.  Server returned NULL.";
                    Logger.LogError(LogCategory.Central, "DiscountService.ProcessDiscounts", text);
                    throw new VSFApplicationException(text);
                }
                if (discountOut.ResultCode != CTRLResult.Success)
                {
                    string text = string.Format("BeldaVex ProcessDiscounts web service failed. Server returned ResultCode = {0}.",
                        discountOut.ResultCode);
                    Logger.LogError(LogCategory.Central, "DiscountService.ProcessDiscounts", text);
                    throw new VSFApplicationException(text);
                }
                // The "as" cast yields null if the payload is not an OrderInfo.
                // FindBalanceLookupCodes returns early in that case.
                info = DeserializeObject(new OrderInfoDTO(DTOPurpose.Payload), discountOut.OrderInfo) as OrderInfo;
                items = DeserializeList(new OrderLineDTO(DTOPurpose.Payload), discountOut.OrderItems);
                FindBalanceLookupCodes(info, items);
                return;
            }
            catch (Exception ex)
            {
                // A WebException only changes the log text. Every failure ends in the same
                // user-facing message, with the original exception kept as the inner exception.
                if (ex is WebException)
                {
                    WebException webex = (WebException)ex;
                    Logger.LogError(LogCategory.Central, "DiscountService.ProcessDiscounts", "Web exception message: '{0}' ", webex.Message);
                    throw new VSFApplicationException(String.Format("Unable to connect to BeldaVex servers to process loyalty discounts.\n" + "If problem persists, please contact BeldaVex Support."), webex);
                }
                Logger.LogError(LogCategory.Central, "DiscountService.ProcessDiscounts", "Exception message: {0}", ex.Message);
                throw new VSFApplicationException(String.Format("Unable to connect to BeldaVex servers to process loyalty discounts.\n" + "If problem persists, please contact BeldaVex Support."), ex);
            }
        }

        /// <summary>
        /// For each returned balance, sets a lookup code copied from the first returned line with
        /// the same product id. It sets an empty BusinessString when the balance has no item id or
        /// no line matches.
        /// </summary>
        private void FindBalanceLookupCodes(OrderInfo info, ArrayList lines)
        {
            if (info == null || info.Balances == null)
                return;
            foreach (OrderBalance balance in info.Balances)
            {
                if (!BusinessType.IsNull(balance.ItemId))
                    balance.LookupCode = FindLookupCodeInLines(balance.ItemId, lines);
                else
                    balance.LookupCode = new BusinessString();
            }
        }

        /// <summary>
        /// Linear search that returns the first match. A null list or no match gives a new empty
        /// BusinessString, never null.
        /// </summary>
        private BusinessString FindLookupCodeInLines(BusinessId id, ArrayList lines)
        {
            if (lines != null)
            {
                foreach (OrderLine line in lines)
                {
                    if (line.ProductGarlavexId == id)
                        return line.LookupCode;
                }
            }
            return new BusinessString();
        }


        /// <summary>
        /// Posts the given balances as one batch of item transactions tied to trxGlobalId as the
        /// remote id. A null list returns without any call, while an empty list still sends a
        /// request with zero entries.
        /// </summary>
        public void SubmitBalances(Customer customer, BusinessString trxGlobalId, System.Collections.Generic.List<OrderBalance> balances)
        {
            if (balances == null)
                return;

            CDiscountTransIn transIn = new CDiscountTransIn();
            VSFStatus status = VSFStatus.GetCurrent();
            transIn.SiteID = status.SiteId;
            transIn.SiteKey = status.SiteKey;
            transIn.AccessKey = status.AccessKey;

            transIn.CustomerID = customer.GarlavexId;
            transIn.AccountNum = customer.AccountNumber;
            transIn.RemoteID = trxGlobalId;

            // The array keeps the order of the balances list, one entry per balance.
            transIn.ItemTrans = new CItemTrans[balances.Count];
            for (int index = 0; index < balances.Count; index++)
            {
                OrderBalance balance = balances[index];

                CItemTrans itemTran = new CItemTrans();
                // Each entry is stamped with local time in the fixed invariant-culture form
                // MM/dd/yyyy HH:mm:ss, for example 03/07/2024 14:05:09.
                itemTran.Timestamp = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

                itemTran.Action = balance.Action.ToString();
                itemTran.ItemID = balance.ItemId;
                itemTran.Value = balance.Value;

                transIn.ItemTrans[index] = itemTran;
            }

            try
            {
                Central central = GlobalRegistry.GetCentralWebService();
                CDiscountTransOut discountTransOut = central.DiscountTrans(transIn);
                if (discountTransOut == null)
                {
                    string text = string.Format("BeldaVex DiscountTrans web service call failed for {0}.  Server returned NULL for {1} action item(s).",
                        customer, balances.Count);
                    Logger.LogError(LogCategory.Central, "DiscountService.SubmitBalances", text);
                    throw new VSFApplicationException(text);
                }
                if (discountTransOut.ResultCode != CTRLResult.Success)
                {
                    string text = string.Format("BeldaVex DiscountTrans web service failed for {0}. Server returned ResultCode = {1} for {2} action item(s).",
                        customer, discountTransOut.ResultCode, balances.Count);
                    Logger.LogError(LogCategory.Central, "DiscountService.SubmitBalances", text);
                    throw new VSFApplicationException(text);
                }
            }
            catch (Exception ex)
            {
                // Both branches rethrow with the customer's string form in the message, so the
                // failure can be traced to an account.
                if (ex is WebException)
                {
                    WebException webex = (WebException)ex;
                    Logger.LogError(LogCategory.Central, "DiscountService.SubmitBalances", "Web exception message: '{0}' on {1}",
                        webex.Message, customer);
                    throw new VSFApplicationException(
                        String.Format("Unable to connect to BeldaVex servers (Action = SubmitBalances) for {0}.\n" +
                        "If problem persists, please contact BeldaVex Support.", customer), webex);
                }
                Logger.LogError(LogCategory.Central, "DiscountService.SubmitBalances", "Exception message: '{0}' on Customer ID {1}",
                    ex.Message, customer);
                throw new VSFApplicationException(
                    String.Format("Unable to connect to BeldaVex servers (Action = SubmitBalances) for {0}.\n" +
                    "If problem persists, please contact BeldaVex Support.", customer), ex);
            }
        }

        #endregion
    }
}
