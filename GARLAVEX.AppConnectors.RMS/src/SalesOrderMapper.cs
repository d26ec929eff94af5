/*
 * Records sales orders in a store database and posts closed ones as sales and return transactions.
 * Save picks a path from the order's PaymentStatus: an unpaid cancel deletes the stored order and
 * releases committed stock, an open order is saved with its lines merged by product, and a paid or
 * paid-cancelled order is closed, saved and posted. Save and DeleteEntity first fill instance
 * fields (store, register, cashier, open batch, deplete flag) from the order's sales channel, and
 * every posting helper reads them, so the helpers are meant to run only after one of those entry
 * points. Posting writes the transaction header, lines, tax lines, tax and tender totals,
 * DailySales rows, customer totals, order history, journal row and batch totals, and returns write
 * negated counterparts. DeleteEntity reverses each posted transaction against the batch it was
 * posted in before deleting the order.
 */
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Logging;


namespace GARLAVEX.AppConnectors.RMS
{
    /// <summary>
    /// Mapper for SalesOrder entities, registered with the base mapper through the constructor. Its
    /// instance fields hold the context of the current Save or DeleteEntity call and are
    /// overwritten on each call, so concurrent operations on one instance would share them.
    /// </summary>
    public class SalesOrderMapper : DBEntityMapper, IOrderQuery
    {
        /// <summary>
        /// The integer value of each member (Supplier 1, Category 2, Department 3, Register 4,
        /// Cashier 5, SalesRep 6) is written to the DailySales Type column, so inserting or
        /// reordering members changes which rows are updated. ProcessOrderLine enumerates every
        /// value, giving six DailySales updates per order line.
        /// </summary>
        private enum DailySalesType
        {
            Supplier = 1,
            Category,
            Department,
            Register,
            Cashier,
            SalesRep,
        };

        //methods

        public SalesOrderMapper() : base(typeof(SalesOrder))
        {
        }

        // method overrides

        public override void Save(Entity entity, bool isEntitySync, EntitySaveType saveType)
        {
            // The cast throws InvalidCastException for any entity that is not a SalesOrder.
            SalesOrder order = (SalesOrder)entity;

            // These fields are refreshed on every Save so the helpers see the store, register,
            // cashier and deplete flag for this order's channel; the last three come from
            // MachineConfig values indexed by the channel's integer value.
            _storeId = BusinessRegistry.LocalConfiguration.StoreId;
            _registerId = RegisterIdFromSalesChannel(order.SalesChannel);
            _cashierId = CashierIdFromSalesChannel(order.SalesChannel);
            // The batch lookup runs before the transaction scope below opens. It may open a new
            // batch and point the register at it, and it throws when the register id is null or
            // the register is not found.
            _batch = GetOpenBatchByRegisterId(_registerId);
            _depleteInventory = DepleteInventoryFromSalesChannel(order.SalesChannel);

            // RequiresNew gives the order's save and posting their own scope; Complete is reached
            // only after the switch finishes, so an exception in any branch leaves the scope
            // without Complete.
            using (DataAccess dataAccess = new DataAccess(DbTransactionScope.RequiresNew))
            {
                switch (order.PaymentStatus)
                {
                    // A cancelled order that was never marked paid is deleted. One marked paid is
                    // closed, saved and posted exactly like the PaidInFull branch, so its payments
                    // and returns still reach the totals.
                    case PaymentStatus.Canceled:
                        if (order.MarkedPaid == false)
                        {
                            this.CancelOrder(order);
                        }
                        else
                        {
                            order.Closed = true;
                            this.SaveOrder(order, isEntitySync, saveType);
                            this.ProcessOrderTransactions(order);
                        }
                        break;
                    // Open orders are only saved: no transaction is posted, so sales, tax and
                    // tender totals are untouched while committed quantities may still change in
                    // SaveOrder.
                    case PaymentStatus.OnOrder:
                        //// The order is an incomplete order.
                        this.SaveOrder(order, isEntitySync, saveType);
                        break;

                    // Closing the in-memory order does not trip SaveOrder's closed check, which
                    // reads the stored copy; the first save of a paid order therefore still
                    // writes, and later saves of it fall through to ProcessOrderTransactions.
                    case PaymentStatus.PaidInFull:
                    case PaymentStatus.PaidWithDepositRefunded:
                        order.Closed = true;
                        SaveOrder(order, isEntitySync, saveType);
                        ProcessOrderTransactions(order);
                        break;

                   // Any other status throws before Complete, so the scope is not completed.
                   default:
                        throw new VSFApplicationException(
                            string.Format("Invalid Payment Status ({0})", order.PaymentStatus));
                }

                dataAccess.Complete();
            }
        }

        #region Data Saving/Updating

        /// <summary>
        /// Cancel the existing recorded RMS order.
        /// </summary>
        /// <param name="order"></param>
        private void CancelOrder(SalesOrder order)
        {
            // An order without a GarlavexId has no stored copy to cancel and is ignored. The
            // stored copy, not the incoming one, supplies the lines, so the quantities released
            // match what SaveOrder committed.
            if (!BusinessType.IsNull(order.GarlavexId) )
            {
                // The order already exists. Delete it and all it's associated rows

                SalesOrder orderToDelete = BusinessRegistry.Factory.LoadByGarlavexId<SalesOrder>(order.GarlavexId);
                if (orderToDelete != null)
                {
                    using (DataAccess dataAccess = new DataAccess(DbTransactionScope.Required))
                    {
                        // Releases each positive line quantity from the product's
                        // QuantityCommitted, reversing what SaveOrder added: a stored line of 3
                        // lowers committed by 3. Lines of zero or less and non-inventory products
                        // are skipped.
                        if (_depleteInventory)
                        {
                            foreach (OrderLine line in orderToDelete.OrderLines)
                            {
                                if ((double)line.QuantityOrdered > 0)
                                {
                                    Product p = BusinessRegistry.Factory.Load<Product>(line.ProductId);
                                    if (p != null && InventoryProduct(p.Id))
                                    {
                                        p.QuantityCommitted -= (double)line.QuantityOrdered;
                                        p.EntityMapper.Save(p);// update committed quantity
                                    }
                                }
                            }
                        }
                        // The loaded order's mapper removes it; for a SalesOrder that is the
                        // DeleteEntity override below, which also reverses any posted
                        // transactions. The false flag is passed through unchanged.
                        orderToDelete.EntityMapper.DeleteEntity(orderToDelete, false);
                        dataAccess.Complete();
                    }
                }
            }
        }

        /// <summary>
        /// Save the RMS order.
        /// </summary>
        /// <param name="order"></param>
        /// <param name="isEntitySync"></param>
        /// <param name="saveType"></param>
        private void SaveOrder(SalesOrder order, bool isEntitySync, EntitySaveType saveType)
        {
            // A stored order that is already closed is not rewritten. Matched by GarlavexId, that
            // holds only for sync saves; matched by Id, it holds for every save. An order with
            // neither id goes straight to the insert path.
            if (!BusinessType.IsNull(order.GarlavexId))
            {
                SalesOrder existingOrder = BusinessRegistry.Factory.LoadByGarlavexId<SalesOrder>(order.GarlavexId);
                if (existingOrder != null && existingOrder.Closed == true)
                {
                    if (isEntitySync)
                    {
                        return;
                    }
                }
            }
            else if (!BusinessType.IsNull(order.Id))
            {
                SalesOrder existingOrder = BusinessRegistry.Factory.Load<SalesOrder>(order.Id);
                if (existingOrder != null && existingOrder.Closed == true)
                {
                    return;
                }
            }
            #region Begin Data Run

            using (DataAccess dataAccess = new DataAccess())
            {
                // Stored lines are loaded only when the order already has an Id; a new order
                // starts with an empty list, so each incoming line counts as added and nothing is
                // left for the delete pass.
                ArrayList existingLines = new ArrayList();
                DBEntityMapper existingLineMapper = BusinessRegistry.Factory.CreateEntity<OrderLine>().EntityMapper;
                if (!BusinessType.IsNull(order.Id))
                {
                    existingLines = existingLineMapper.Search("OrderId", order.Id);
                }

                Logger.LogTrace(LogCategory.POSLibrary | LogCategory.AdoConnection, LogTraceLevel.Debug,
                    "SaveOrder", "Order ID {0}: {1} lines merging with {2} existing lines.", 
                    order.Id, order.OrderLines.Count, existingLines.Count);
 
                // Synchronize existing order lines - BEGIN -------------------------------------
                //

                // Add any new (unmatched by product) order lines

                foreach (OrderLine line in order.OrderLines)
                {
                    // see if we are updating anything, also track inventory delta
                    OrderLine existingOrderLine = this.FindOrderLineByProductId(existingLines, line.ProductId);

                    // The outcome of the product match is only logged here; the match itself is
                    // applied after the delta is computed.
                    if (existingOrderLine != null)
                    {
                        Logger.LogTrace(LogCategory.POSLibrary | LogCategory.AdoConnection, LogTraceLevel.Debug,
                            "SaveOrder",
                            "Order ID {0}: Found existing orderline {1} from productid {2}",
                            order.Id, existingOrderLine.Id, line.ProductId);
                    }
                    else
                    {
                        Logger.LogTrace(LogCategory.POSLibrary | LogCategory.AdoConnection, LogTraceLevel.Debug,
                            "SaveOrder",
                            "Order ID {0}: Did NOT find existing orderline from productid {1}",
                            order.Id, line.ProductId);
                    }
                    
                    // inventoryChange is the change to QuantityCommitted: the full incoming
                    // quantity for an added line, or incoming minus stored for a matched one.
                    // Stored 5 and incoming 3 give -2, releasing two units.
                    double inventoryChange = (double)line.QuantityOrdered;

                    // A matched line takes the stored Id so the base save updates that row rather
                    // than inserting one, and it leaves existingLines so the delete pass below
                    // skips it. Matching is by ProductId only and the first remaining match wins,
                    // so two stored lines for one product pair off with incoming lines in turn.
                    if (existingOrderLine != null)
                    {
                        // If there is an existing order line entry, use the existing Id
                        line.Id = existingOrderLine.Id;

                        // remove it, so it is not affected by the delete operation below
                        inventoryChange -= (double)existingOrderLine.QuantityOrdered;
                        existingLines.Remove(existingOrderLine);
                    }

                    // With depletion on, InventoryProduct throws for a null ProductId, so each
                    // incoming line then needs a product id. The product is saved even when the
                    // delta is zero.
                    if (_depleteInventory && InventoryProduct(line.ProductId))
                    {
                        Product p = BusinessRegistry.Factory.Load<Product>(line.ProductId);
                        if (p != null)
                        {
                            p.QuantityCommitted += inventoryChange;
                            p.EntityMapper.Save(p); // update committed quantity
                        }
                    }
                }

                // Delete any remaining order lines 
                foreach (OrderLine line in existingLines)
                {
                    // Whatever is still in existingLines was dropped from the incoming order, so
                    // it is deleted and its committed quantity released.
                    Logger.LogTrace(LogCategory.POSLibrary | LogCategory.AdoConnection, LogTraceLevel.Debug,
                        "SaveOrder",
                        "Order ID {0}: Deleting existing line {1} with product id {2}",
                        order.Id, line.Id, line.ProductId);
                    // The row is deleted before its product id is checked; the exception below
                    // then aborts the save without reaching Complete.
                    existingLineMapper.DeleteEntity(line, false); // delete entity always does dirty deletion

                    // A leftover line with no ProductId aborts the whole save; the message shows
                    // the line's LookupCode, or <Unknown> when that is empty.
                    if (BusinessType.IsNull(line.ProductId))
                    {
                        Logger.LogWarning(LogCategory.POSLibrary | LogCategory.AdoConnection, 
                            "SaveOrder", 
                            "Order ID {0}: Existing line {1} has a null product id (LookupCode = {2}) - bailing out.", 
                            order.Id, line.Id, line.LookupCode);
                        throw new VSFApplicationException(string.Format("Product {1} (id = {0}) not found",
                                                                        line.ProductId,
                                                                        BusinessString.IsNullOrEmpty(line.LookupCode)
                                                                        ? "<Unknown>" : line.LookupCode.ToString()));
                    }

                    // Reverses what the dropped line had committed: a stored line of 4 that no
                    // longer appears lowers QuantityCommitted by 4.
                    if (_depleteInventory && InventoryProduct(line.ProductId))
                    {
                        Product p = BusinessRegistry.Factory.Load<Product>(line.ProductId);
                        if (p != null)
                        {
                            p.QuantityCommitted -= (double)line.QuantityOrdered;
                            p.EntityMapper.Save(p); // update committed quantity
                        }
                    }
                }

                //
                // Synchronize existing order lines - END ---------------------------------------

                CreateShippingOrderLine(order);

                // The shipping line is added after the sync loop, so this save commits no stock
                // for it, and before the base save, so it is stored with the other lines. A
                // missing OrderDate becomes local now; tax totals, LastSold and the transaction
                // time all read it later.
                if (BusinessType.IsNull(order.OrderDate))
                {
                    order.OrderDate = (BusinessDateTime)DateTime.Now;
                }

                // Save the order
                base.Save(order, isEntitySync, saveType);

                dataAccess.Complete();
            }
            #endregion End Data Run
        }

        /// <summary>
        /// This runs even when SaveOrder returned early for an already-closed order. The sale
        /// transaction is looked up by order Id and created only when missing, so re-saving a
        /// closed order refreshes shipping and adds new returns without posting the sale twice.
        /// </summary>
        private void ProcessOrderTransactions(SalesOrder order)
        {
            ISalesTransactionQuery transactionQuery = BusinessRegistry.Factory.CreateEntity<SalesTransaction>().Query;

            // Update the shipping info only on the sale trx
            SalesTransaction saleTrx = transactionQuery.GetSalesOrderTransactionFromOrderId(order.Id);

            // The lookup is repeated after creation so the rest of the method works with the
            // stored transaction.
            if (saleTrx == null)
            {
                //// This local order has not been imported into RMS yet.  Lets do that right now.
                CreateTransactionFromOrder(order);
                saleTrx = transactionQuery.GetSalesOrderTransactionFromOrderId(order.Id);
            }

            // Shipping rows always attach to the sale transaction, not to return transactions.
            this.UpdateShippingInfo(order, saleTrx.Id);

            // Each return is looked up among transactions by its GarlavexId and posted only when
            // none exists, so a return is posted at most once however often the order is saved.
            foreach (OrderReturn orderReturn in order.Returns)
            {
                orderReturn.OrderId = order.Id;
                SalesTransaction returnTrx = BusinessRegistry.Factory.LoadByGarlavexId<SalesTransaction>(orderReturn.GarlavexId);

                //// If the return doesn't exist, then lets create it.
                if (returnTrx == null)
                {
                    CreateTransactionFromReturn(order, orderReturn, saleTrx.Id);
                }
            }
        }

        #endregion

        #region Database operations

        /// <summary>
        /// Loads the order row through the base, then gives every still-open order the OnOrder
        /// status so that saving the loaded entity takes the OnOrder branch; closed orders keep the
        /// status the base load set. OrderLines is replaced with the stored lines for the order's
        /// Id.
        /// </summary>
        protected override bool LoadById(Entity entity, DBPropertyMap idField, string idValue)
        {
            bool recordsLoaded = false;
            using (new DataAccess())
            {
                recordsLoaded = base.LoadById(entity, idField, idValue);
                if (recordsLoaded)
                {
                    SalesOrder order = (SalesOrder)entity;

                    // An RMS order still open is on order: give it the status its Save takes.
                    if (!order.Closed)
                    {
                        order.PaymentStatus = PaymentStatus.OnOrder;
                    }

                    OrderLine entry = BusinessRegistry.Factory.CreateEntity<OrderLine>();
                    
                    ArrayList orderLines = entry.EntityMapper.Search("OrderId", order.Id);
                    order.OrderLines = orderLines;
                }
            }
            return recordsLoaded;
        }

        /// <summary>
        /// Single quotes in the cashier number are doubled before it is placed in the query, and a
        /// null number formats as an empty value. When the static field is already set, it is
        /// returned without a query; otherwise it is set from the query result, or from the
        /// constant when no row matches.
        /// </summary>
        private string GetCashierPassword(string cashierNum)
        {
            const string password = "Password";

            if (cashierPassword == null)
            {
                using (DataAccessReader dataAccess = new DataAccessReader())
                {
                    object result =
                        dataAccess.ExecuteScalar(string.Format(
                                                     "select Password from cashier where Number = '{0}'",
                                                     cashierNum == null ? null : cashierNum.Replace("'", "''")));

                    if (result != null)
                    {
                        cashierPassword = (string)result;
                    }
                    else
                    {
                        cashierPassword = password;
                    }
                }
            }

            return cashierPassword;
        }

        /// <summary>
        /// Linear scan returning the first line whose ProductId equals the argument under
        /// BusinessId's == operator, or null. SaveOrder removes each match from the list so later
        /// lines cannot pair with it again.
        /// </summary>
        private OrderLine FindOrderLineByProductId(ArrayList list, BusinessId productId)
        {
            Logger.LogTrace(LogCategory.POSLibrary | LogCategory.AdoConnection, LogTraceLevel.Debug,
                "FindOrderLineByProductId",
                "Looking for {0} in {1} items",
                productId, list.Count);

            foreach (OrderLine je in list)
            {
                Logger.LogTrace(LogCategory.POSLibrary | LogCategory.AdoConnection, LogTraceLevel.Debug,
                    "FindOrderLineByProductId", "Comparing {0} in {1} ", 
                    je.ProductId, je.Id);
 
                if (je.ProductId == productId)
                {
                    Logger.LogTrace(LogCategory.POSLibrary | LogCategory.AdoConnection, LogTraceLevel.Verbose,
                        "FindOrderLineByLookupCode", "Found {0} in {1} ",
                        je.ProductId, je.Id);
                    return je;
                }
            }

            Logger.LogTrace(LogCategory.POSLibrary | LogCategory.AdoConnection, LogTraceLevel.Verbose,
                "FindOrderLineByLookupCode", "Did not find {0} in {1} items", productId, list.Count);
            
            return null;
        }


        /// <summary>
        /// Same scan keyed by LookupCode; CreateTransactionFromOrder uses it to find the
        /// EVTSHIPSERVICE line when totalling shipping for the batch.
        /// </summary>
        private OrderLine FindOrderLineByLookupCode(ArrayList list, BusinessString lookupCode)
        {
            Logger.LogTrace(LogCategory.POSLibrary | LogCategory.AdoConnection, LogTraceLevel.Debug,
                "FindOrderLineByLookupCode",
                "Looking for {0} in {1} items",
                lookupCode, list.Count);

            foreach (OrderLine je in list)
            {
                Logger.LogTrace(LogCategory.POSLibrary | LogCategory.AdoConnection, LogTraceLevel.Debug,
                    "FindOrderLineByLookupCode", "Comparing {0} in {1} ", 
                    je.LookupCode, je.Id);


                if (je.LookupCode == lookupCode)
                {
                    Logger.LogTrace(LogCategory.POSLibrary | LogCategory.AdoConnection, LogTraceLevel.Verbose,
                        "FindOrderLineByLookupCode", "Found {0} in {1} ",
                        je.LookupCode, je.Id);
                    return je;
                }
            }

            Logger.LogTrace(LogCategory.POSLibrary | LogCategory.AdoConnection, LogTraceLevel.Verbose,
                "FindOrderLineByLookupCode", "Did not find {0} in {1} items", lookupCode, list.Count);
            
            return null;
        }

        /// <summary>
        /// Posts a closed order as one sales transaction. Lines are processed first, collecting
        /// per-tax sums in taxTotalList, so that SaveTaxTotals can round and reconcile them once
        /// against order.Tax; customer totals, order history, tenders, journal and batch follow in
        /// that order because tenders need the history id and the batch is saved last.
        /// </summary>
        private SalesTransaction CreateTransactionFromOrder(SalesOrder order)
        {
            Logger.LogTrace(LogCategory.POSLibrary | LogCategory.AdoConnection,
                "SalesOrderMapper.CreateTransactionFromOrder", 
                "Order (GarlavexId={0}) - Creating RMS Transaction for order.", 
                order.GarlavexId);

            using (DataAccess dataAccess = new DataAccess())
            {
                // The transaction is dated with the order date, not the posting time, and saved
                // first so its Id is available to lines, tax lines, history, tenders and the
                // journal.
                SalesTransaction transaction = CreateTransaction(order, order.OrderDate);

                // Load related records
                Customer customer = BusinessRegistry.Factory.Load<Customer>(order.CustomerId);

                // Keys are tax ids as int and values are unrounded tax sums across all lines of
                // this order.
                Dictionary<int, decimal> taxTotalList = new Dictionary<int, decimal>();
                foreach (OrderLine line in order.OrderLines)
                {
                    ProcessOrderLine(order, transaction, customer, line, taxTotalList);
                }

                //update the taxtotals table
                SaveTaxTotals(order.OrderDate, order.Tax, taxTotalList);

                // TotalSales gains subtotal plus shipping charge minus discount, without tax:
                // subtotal 100, shipping 10 and discount 5 add 105, and TotalDiscounts gains 5.
                UpdateCustomer(customer, order.OrderDate, order.Subtotal + order.ShippingCharge - order.OrderDiscount, order.OrderDiscount);

                // The history row id is stored on each posted tender entry.
                BusinessId orderHistoryId = CreateOrderHistory(order.Id, transaction.Id);


                //// Process Credit Cards
                //             
                foreach (TenderEntry entry in order.TenderEntries)
                {
                    // Only tenders that are captured and not yet credited are posted; any other
                    // tender leaves the customer, tender totals and batch unchanged. An Account
                    // tender also raises the customer's AccountBalance by its amount.
                    if (entry.Captured && !entry.Credited)
                    {
                        if ((entry.Tender != null && entry.Tender.Type == TenderType.Account))
                        {
                            customer.AccountBalance += entry.Amount;

                            customer.EntityMapper.Save(customer);
                        }

                        //// update the transactionTenderEntry table
                        //// update the creditcard table
                        //// update the tendertotals table
                        UpdateTenderData(order, transaction.Id, orderHistoryId, entry);

                        // The in-memory batch collects tendered amounts here and is saved once at
                        // the end of the method.
                        _batch.TotalTendered += entry.Amount;
                    }
                }

                // Create a journal entry for the customer
                CreateSaleJournalEntry(order.CustomerId, transaction.Id);

                // Update the batch from the transaction information
                BusinessMoney totalShipping = new BusinessMoney(0);
                // Shipping for the batch is the EVTSHIPSERVICE line's FullPrice, which
                // CreateShippingOrderLine set to the gross package charge before discounts;
                // without such a line shipping counts as zero.
                OrderLine shippingLine = this.FindOrderLineByLookupCode(order.OrderLines, new BusinessString("EVTSHIPSERVICE"));
                
                if (shippingLine != null)
                {
                    totalShipping = shippingLine.FullPrice;
                }
                
                // Batch figures: Sales gains subtotal + shipping - discount and SalesPlusTax adds
                // the tax. Subtotal 100, shipping 10, discount 5 and tax 8 give Sales +105 and
                // SalesPlusTax +113, and CustomerCount rises by one per posted order.
                _batch.Tax += order.Tax;
                _batch.Discounts += order.OrderDiscount;
                _batch.Sales += new BusinessMoney((decimal)order.Subtotal + (decimal)totalShipping - (decimal)order.OrderDiscount);
                _batch.SalesPlusTax += new BusinessMoney((decimal)order.Subtotal + (decimal)totalShipping - (decimal)order.OrderDiscount + (decimal)order.Tax);
                _batch.CustomerCount += 1;
                // This save also persists the CostOfGoodsSold and TotalTendered changes made
                // earlier in this method.
                _batch.EntityMapper.Save(_batch);

                dataAccess.Complete();

                Logger.LogTrace(LogCategory.POSLibrary | LogCategory.AdoConnection,
                    "SalesOrderMapper.CreateRmsTransaction",
                    "RMS Transaction created for order (GarlavexId={0}).",
                    order.GarlavexId);

                return transaction;
            }
        }

        /// <summary>
        /// Rounds each tax's sum to cents with midpoints away from zero, adds it to that tax's
        /// TaxTotals row for the current batch and order date, and then books any gap between the
        /// rounded sum and totalTax onto one tax. Returns pass a negative totalTax, which
        /// subtracts.
        /// </summary>
        private void SaveTaxTotals(BusinessDateTime orderDate, decimal totalTax, Dictionary<int, decimal> taxTotalList)
        {
            decimal totalTaxAllocated = 0;
            foreach (int taxId in taxTotalList.Keys)
            {
                TaxTotals taxTotal = FindTaxTotalsForBatch(new BusinessId(taxId), orderDate);

                // Example: sums 1.005 and 2.004 round to 1.01 and 2.00, a total of 3.01 against a
                // totalTax of 3.00.
                decimal taxAllocation = decimal.Round(taxTotalList[taxId], 2, MidpointRounding.AwayFromZero);

                taxTotal.Tax += new BusinessMoney(taxAllocation);
                taxTotal.EntityMapper.Save(taxTotal);

                // The running total of rounded amounts is what the reconciliation below compares
                // with totalTax.
                totalTaxAllocated += taxAllocation;
            }

            // Rounding errors in the above loop can cause the tax above to not match the total tax charged.
            // If this is the case, deduct the difference from the first entry with a non-zero value
            // to make sure that the total tax allocated is what we want

            if (totalTaxAllocated != (decimal)totalTax)
            {
                // The gap goes to the first tax enumerated with a non-zero sum, so in the example
                // above one tax row receives -0.01. When the list is empty or every sum is zero,
                // the gap is not booked anywhere.
                foreach (int taxId in taxTotalList.Keys)
                {
                    if (taxTotalList[taxId] != 0)
                    {
                        taxTotalList[taxId] += ((decimal)totalTax - totalTaxAllocated);
                        TaxTotals taxTotal = FindTaxTotalsForBatch(new BusinessId(taxId), orderDate);
                        taxTotal.Tax += new BusinessMoney((decimal)totalTax - totalTaxAllocated);
                        taxTotal.EntityMapper.Save(taxTotal);
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Sums the packages: charge is the gross ShippingCharge, discount is each package's
        /// Discount plus, for an overridden package, charge minus override, and tax is the sum of
        /// ShippingTax. A charge of 12 overridden to 8 with a discount of 1 gives FullPrice 12 and
        /// Price 12 - (4 + 1) = 7.
        /// </summary>
        private void CreateShippingOrderLine(SalesOrder order)
        {
            decimal shippingCharge = 0;
            decimal shippingDiscount = 0;
            decimal shippingTax = 0;
            bool packageOverride = false;

            foreach (ShipPackage package in order.Packages)
            {
                shippingCharge += (decimal) package.ShippingCharge;
                if (package.ShippingOverriden == true)
                {
                    shippingDiscount += (decimal) package.ShippingCharge -
                                        (decimal) package.ShippingOverride;
                    packageOverride = true;
                }
                shippingDiscount += (decimal) package.Discount;
                shippingTax += (decimal) package.ShippingTax;
            }

            // When charge, discount and tax all sum to zero, no shipping line is added and an
            // existing one is left as it is.
            if (shippingCharge != 0 || shippingDiscount != 0 || shippingTax != 0)
            {
                OrderLine orderlineShipping = null;
                foreach (OrderLine line in order.OrderLines)
                {
                    // The first existing EVTSHIPSERVICE line is reused, so repeated saves update
                    // one shipping line instead of adding another.
                    if ((string) line.LookupCode == "EVTSHIPSERVICE")
                    {
                        orderlineShipping = line;
                        break;
                    }
                }

                // A new shipping line takes its product from lookup code EVTSHIPSERVICE and has
                // quantity 1; without that product the save throws.
                if (orderlineShipping == null)
                {
                    orderlineShipping = BusinessRegistry.Factory.CreateEntity<OrderLine>();
                    Product p = BusinessRegistry.Factory.LoadByDomainId<Product>("EVTSHIPSERVICE");

                    if (p == null)
                    {
                        throw new VSFApplicationException("Unable to add the shipping charge.  Item with lookup code 'EVTSHIPSERVICE' was not found.");
                    }

                    orderlineShipping.ProductGlobalId = p.GlobalId;
                    orderlineShipping.ProductId = p.Id;
                    orderlineShipping.QuantityOrdered = new BusinessQuantity(1);

                    orderlineShipping.Description = new BusinessString(p.Name);
                    order.OrderLines.Add(orderlineShipping);
                }

                // FullPrice is the gross charge and Price is net of all package discounts; the
                // line is always marked taxable and carries the summed package tax.
                orderlineShipping.FullPrice = new BusinessMoney(shippingCharge);
                orderlineShipping.Price = new BusinessMoney((decimal) orderlineShipping.FullPrice - shippingDiscount);
                orderlineShipping.IsTaxable = true;
                orderlineShipping.Tax = new BusinessMoney(shippingTax);

                // Override is used when at least one package was overridden, otherwise
                // ServerPricing.
                if (packageOverride == true)
                {
                    orderlineShipping.PriceSource = PriceSource.Override;
                }
                else
                {
                    orderlineShipping.PriceSource = PriceSource.ServerPricing;
                }
            }
        }

        /// <summary>
        /// Posts one order line inside CreateTransactionFromOrder's scope: resolve the product,
        /// move stock when depletion is on, write the transaction line at product cost, add product
        /// cost times quantity to the batch's CostOfGoodsSold, write tax lines into the shared
        /// taxTotalList, update six DailySales rows and mark the order line received.
        /// </summary>
        private void ProcessOrderLine(SalesOrder order, SalesTransaction transaction, Customer customer, OrderLine line, Dictionary<int, decimal> taxTotalList)
        {
          //// Match up the line to an item, matched first by GarlavexId then by LookupCode
            Product product = FindOrderLineProduct(line);

          //// if full fill, then update
            if (_depleteInventory)
            {
                // UpdateProductInventory reads line.QuantityOrdered, so it has to run before that
                // quantity is zeroed at the end of this method.
                this.UpdateProductInventory(order, line, product);
            }

            //// update the transactionEntry table
            SalesTransactionLine transactionLine = CreateTransactionLine(transaction, line, product.Cost);

            //add to batch cost of goods sold
            _batch.CostOfGoodsSold = (BusinessMoney)(_batch.CostOfGoodsSold + product.Cost * (decimal)transactionLine.Quantity);

            //// update the taxentry table
            //// update the taxtotals table
            if (order.TaxGroupId == null)
            {
                // A missing TaxGroupId is replaced on the order object itself, so later lines and
                // the order's returns read BusinessId(0) as well.
                order.TaxGroupId = new BusinessId(0);
            }
            CreateTaxRecordsForTransactionLine(order.OrderDate, order.TaxGroupId, transactionLine, taxTotalList);

            //// update dailysales (department) table
            //// update dailysales (supplier) table
            //// update dailysales (category) table
            //// update dailysales (register) table
            //// update dailysales (cashier) table
            //// update dailysales (sales rep) table
            BusinessDateTime transactionDate = new BusinessDateTime(DateTime.Today);

            // Every DailySales row here is dated DateTime.Today, not the order date, and gets the
            // transaction line's Price times Quantity: price 2.50 for 4 units adds 10.00 to the
            // supplier, category, department, register, cashier and sales rep rows for today.
            foreach (DailySalesType dsType in Enum.GetValues(typeof(DailySalesType)))
            {
              BusinessId typeId = BusinessId.Null;

              switch (dsType)
              {
                case DailySalesType.Supplier:
                  typeId = product.SupplierId;
                  break;
                case DailySalesType.Department:
                  typeId = product.DepartmentId;
                  break;
                case DailySalesType.Category:
                  typeId = product.DeptCategoryId;
                  break;
                case DailySalesType.Cashier:
                  typeId = _cashierId;
                  break;
                case DailySalesType.Register:
                  typeId = _registerId;
                  break;
                case DailySalesType.SalesRep:
                  // With no customer the sales rep id stays BusinessId.Null.
                  if (customer != null)
                  {
                    typeId = customer.SalesRepId;
                  }
                  break;
              }

              // A product or customer without the id in question yields null, which is normalized
              // to BusinessId.Null before it is formatted into the DailySales query.
              if (typeId == null)
              {
                typeId = BusinessId.Null;
              }

              UpdateDailySalesLog(transactionDate, dsType, typeId, transactionLine.Price * (decimal)transactionLine.Quantity);
            }

            //// update OrderEntry table
            line.QuantityReceived += line.QuantityOrdered;
            // The ordered quantity moves to QuantityReceived and QuantityOrdered drops to zero:
            // ordered 3 with received 1 becomes received 4, ordered 0. The transaction line
            // already copied QuantityOrdered, so this has to stay after it.
            line.QuantityOrdered = (BusinessQuantity)0.0f;
            line.Cost = product.Cost;
            line.EntityMapper.Save(line);
        }

        /// <summary>
        /// For inventory items, takes the ordered quantity off both QuantityCommitted and Quantity.
        /// LastSold moves forward to the order date when that is later, and the product is saved
        /// whether or not it is an inventory item.
        /// </summary>
        private void UpdateProductInventory(SalesOrder order, OrderLine line, Product product)
        {
            if (InventoryProduct(product.Id ))
            {
                product.QuantityCommitted -= (float)line.QuantityOrdered;
                product.Quantity -= (float)line.QuantityOrdered;

                // When stock goes negative and the product has a parent item with a positive
                // ParentQuantity, parent units are broken one at a time, each adding
                // ParentQuantity to this product, until stock is not negative or the parent runs
                // out.
                if (product.Quantity < 0 && product.ParentItem != 0 && product.ParentQuantity > 0)
                {
                    Product single = BusinessRegistry.Factory.Load<Product>(new BusinessId(product.ParentItem));

                    if (single != null)
                    {
                        double extraQty = 0;
                        double inventoryDeduct = 0;

                        // Example: product at -5, ParentQuantity 12, parent stock 3: one pass
                        // gives product 7, parent 2, inventoryDeduct 12 and extraQty -1, and the
                        // loop stops.
                        while (product.Quantity < 0 && single.Quantity > 0)
                        {
                            product.Quantity += product.ParentQuantity;
                            single.Quantity -= 1;
                            inventoryDeduct += product.ParentQuantity;
                            extraQty--;
                        }

                        single.EntityMapper.Save(single);

                        // Two InventoryTransferLog rows record the break, one for this product
                        // with inventoryDeduct and one for the parent with extraQty, both carrying
                        // the order date, store, cashier, cost and current batch.
                        using (DataAccess accessor = new DataAccess(DbTransactionScope.Required))
                        {
                            StringBuilder builder = new StringBuilder();

                            builder.Append("INSERT InventoryTransferLog (ItemId, DetailId, Quantity, DateTransferred, StoreID, ReferenceID, ReasonCodeID, CashierID, Type, ReferenceEntryID, Cost, BatchNumber) ");
                            builder.AppendFormat("VALUES ({0}, 0, {1}, '{2}', {3}, 0, 0, {4}, 9, 0, {5}, {6})",
                                                         product.Id, inventoryDeduct,
                                                         order.OrderDate,
                                                         _storeId,
                                                         _cashierId, product.Cost, _batch.Id);
                            accessor.Execute(builder.ToString());

                            builder.Length = 0;
                            builder.Append("INSERT InventoryTransferLog (ItemId, DetailId, Quantity, DateTransferred, StoreID, ReferenceID, ReasonCodeID, CashierID, Type, ReferenceEntryID, Cost, BatchNumber) ");
                            builder.AppendFormat("VALUES ({0}, 0, {1}, '{2}', {3}, 0, 0, {4}, 9, 0, {5}, {6})",
                                                         single.Id, extraQty,
                                                         order.OrderDate,
                                                         _storeId,
                                                       _cashierId, single.Cost, _batch.Id);
                            accessor.Execute(builder.ToString());
                        }
                    }
                }
            }

            // LastSold only ever moves forward.
            if (product.LastSold < order.OrderDate)
            {
                product.LastSold = order.OrderDate;
            }

            product.EntityMapper.Save(product);
        }

        /// <summary>
        /// Create a new Transaction record
        /// </summary>
        /// <param name="order"></param>
        /// <param name="transactionDate"></param>
        /// <returns></returns>
        private SalesTransaction CreateTransaction(SalesOrder order, BusinessDateTime transactionDate)
        {
            //// populate fields of Transaction from Order
            SalesTransaction transaction = BusinessRegistry.Factory.CreateEntity<SalesTransaction>();
            // Store, batch and cashier come from the context fields set by Save.
            transaction.StoreId = _storeId;
            transaction.BatchId = _batch.Id;
            transaction.CustomerId = order.CustomerId;
            transaction.CashierId = _cashierId;
            transaction.Reference = order.ReferenceNumber;
            // SalesTotal is subtotal + tax + shipping charge - discount: 100 + 8 + 10 - 5 = 113.
            transaction.SalesTotal = (BusinessMoney)(order.Subtotal + order.Tax + order.ShippingCharge - order.OrderDiscount);
            transaction.SalesTax = order.Tax;
            // RecallId with RecallType Order links the transaction to the order Id; DeleteEntity
            // and MarkOrderAsShipped find it again by these two columns.
            transaction.RecallId = order.Id;
            transaction.ShipToId = order.ShipToId;
            transaction.Time = transactionDate;
            transaction.Comment = order.Comment;
            transaction.RecallType = (int)RecallType.Order;
            transaction.GarlavexOrderId = order.GarlavexId;
            transaction.ProductTaxGroupCode = order.TaxCode;
            // The shipping tax code is set only when some package carries shipping tax.
            transaction.ShippingTaxGroupCode = this.GetShippingTaxCode(order);
                        
            //// insert new Transaction record to RMS 
            transaction.EntityMapper.Save(transaction);
            return transaction;
        }

        /// <summary>
        /// Returns the order's TaxCode when any package has non-zero ShippingTax, otherwise an
        /// empty string; an order without packages also gets the empty string.
        /// </summary>
        private BusinessString GetShippingTaxCode(SalesOrder order)
        {
            foreach (ShipPackage package in order.Packages)
            {
                if (package.ShippingTax != 0)
                {
                    return order.TaxCode;
                }
            }

            return BusinessString.Empty;
        }

        /// <summary>
        /// Create a new SalesTransactionLine record.
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="line"></param>
        /// <param name="productCost"></param>
        /// <returns></returns>
        private SalesTransactionLine CreateTransactionLine(SalesTransaction transaction, OrderLine line, BusinessMoney productCost)
        {
            //// populate fields of SalesTransactionLine from OrderLine
            SalesTransactionLine transactionLine = BusinessRegistry.Factory.CreateEntity<SalesTransactionLine>();
            transactionLine.TransactionId = transaction.Id;
            transactionLine.StoreId = _storeId;
            transactionLine.Price = line.Price;
            transactionLine.PriceSource = line.PriceSource;
            transactionLine.Comment = line.Comment;
            // Quantity is the still-unzeroed QuantityOrdered. Cost comes from the resolved product
            // rather than from the order line.
            transactionLine.Quantity = (double)line.QuantityOrdered;
            transactionLine.SalesTax = line.Tax;
            transactionLine.ProductId = line.ProductId;
            transactionLine.IsTaxable = line.IsTaxable;
            transactionLine.FullPrice = line.FullPrice;
            transactionLine.Cost = productCost;
            transactionLine.DiscountReasonId = line.DiscountReasonId;

            //// insert one new SalesTransactionLine record to RMS 
            transactionLine.EntityMapper.Save(transactionLine);
            return transactionLine;
        }

        /// <summary>
        /// Posts one tender entry against the transaction and its batch's TenderTotals row.
        /// </summary>
        private void UpdateTenderData(SalesOrder order, BusinessId transactionId, BusinessId orderHistoryId, TenderEntry tenderEntry)
        {
            //// Create a transactiontenderentry record.
            //// Create a creditcard record.

            if (BusinessType.IsNull(tenderEntry.TenderId))
            {
                // A tender entry without TenderId is logged and skipped, so it gets neither a
                // posted row nor a TenderTotals update.
                Logger.LogWarning(LogCategory.POSLibrary | LogCategory.AdoConnection, "SalesOrderMapper.UpdateTenderData", "Tender Entry Id is null in order {0}", order.Id);
                return;
            }
            // The incoming tender entry itself is stamped with store, batch, transaction and
            // history ids and saved, so it becomes the posted tender row.
            tenderEntry.StoreId = _storeId;
            tenderEntry.BatchId = _batch.Id;
            tenderEntry.TransactionId = transactionId;
            tenderEntry.OrderHistoryId = orderHistoryId;

            // Load related records
            Tender tender = BusinessRegistry.Factory.Load<Tender>(tenderEntry.TenderId);

            // The description is copied from the tender only when the tender loads.
            if (tender != null)
            {
                tenderEntry.Description = tender.Name;
            }

            tenderEntry.EntityMapper.Save(tenderEntry);

            //// update the tendertotals table
            TenderTotals trxTenderTotal = FindTenderTotalsForBatch(tenderEntry.TenderId);
            
            // Each posted tender adds 1 to TransactionCount and its Amount to both Shift and
            // ShiftForeign; the totals row is created on first use for this store, tender and
            // batch.
            trxTenderTotal.TransactionCount += 1 ;
            trxTenderTotal.Shift      += tenderEntry.Amount;
            trxTenderTotal.ShiftForeign += tenderEntry.Amount;

            trxTenderTotal.EntityMapper.Save(trxTenderTotal);
        }

        /// <summary>
        /// A null customer is a no-op. Sales and discounts are added to the running totals, one
        /// visit is counted and LastVisit is set; returns pass negative amounts, which lower the
        /// totals but still add a visit.
        /// </summary>
        private static void UpdateCustomer(Customer customer, BusinessDateTime visitDate, decimal sales, decimal discounts)
        {
            if (customer != null)
            {
                // Update the Total Sales column by adding the amount of this order
                customer.TotalSales = (BusinessMoney)(customer.TotalSales + sales);

                customer.TotalDiscounts = (BusinessMoney)(customer.TotalDiscounts + discounts);

                // Update the Total Visits column by 1
                customer.TotalVisits += 1;

                // Update the last visit date
                customer.LastVisit = visitDate;
                customer.EntityMapper.Save(customer);
            }
        }

        /// <summary>
        /// Resolves the line's product by ProductId, then ProductGlobalId, then LookupCode, each
        /// tried only when non-null, stopping at the first load that succeeds. When all three fail
        /// it throws, naming the lookup code or &lt;Unknown&gt;.
        /// </summary>
        private static Product FindOrderLineProduct(OrderLine line)
        {
            Product product = BusinessRegistry.Factory.CreateEntity<Product>();
            Logger.LogTrace(LogCategory.POSLibrary | LogCategory.AdoConnection, LogTraceLevel.Debug,
                "FindOrderLineProduct",
                "Order Line {0}: Looking for product id '{1}' or global id '{2}' or lookup code '{3}'",
                line.Id, line.ProductId, line.ProductGlobalId, line.LookupCode);

            if (BusinessType.IsNull(line.ProductId) || !product.Load(line.ProductId))
            {
                if (BusinessType.IsNull(line.ProductGlobalId) || !product.LoadByGlobalId(line.ProductGlobalId))
                {
                    if (BusinessType.IsNull(line.LookupCode) || !product.EntityMapper.LoadByDomainId(product, line.LookupCode))
                    {
                        Logger.LogWarning(LogCategory.POSLibrary | LogCategory.AdoConnection,
                            "FindOrderLineProduct",
                            "Order Line {0}: Product not found for product id '{1}' or global id '{2}' or lookup code '{3}'",
                            line.Id, line.ProductId, line.ProductGlobalId, line.LookupCode);
                        throw new VSFApplicationException
                        (string.Format("Product {1} (id = {0}) not found", line.ProductId,
                                       BusinessString.IsNullOrEmpty(line.LookupCode) ? "<Unknown>" : line.LookupCode.ToString()));
                    }
                }
            }

            Logger.LogTrace(LogCategory.POSLibrary | LogCategory.AdoConnection, LogTraceLevel.Debug,
                "FindOrderLineProduct",
                "Order Line {0}: Found product {4} for product id '{1}' or global id '{2}' or lookup code '{3}'",
                line.Id, line.ProductId, line.ProductGlobalId, line.LookupCode, product.Name);
            return product;
        }

        /// <summary>
        /// Create the tax records needed for the transactionline
        /// </summary>
        /// <param name="taxGroupId"></param>
        /// <param name="transactionLine"></param>
        /// <param name="taxTotalList"></param>
        private void CreateTaxRecordsForTransactionLine(BusinessDateTime orderDate, BusinessId taxGroupId, SalesTransactionLine transactionLine, Dictionary<int, decimal> taxTotalList)
        {
            BusinessId storeId = BusinessRegistry.LocalConfiguration.StoreId;

            // Without a tax group, one TaxLine with a default TaxId, zero tax and taxable amount
            // Price times Quantity is written, and nothing is added to taxTotalList.
            if (BusinessType.IsNull(taxGroupId))
            {
                //// create a record in the taxentry table with taxid null, taxableamount set to transactionline.Price and tax set to zero.
                TaxLine taxLine = BusinessRegistry.Factory.CreateEntity<TaxLine>();
                taxLine.StoreId = storeId;
                taxLine.TaxableAmount = new BusinessMoney((decimal)transactionLine.Price * (decimal)transactionLine.Quantity);
                taxLine.Tax = new BusinessMoney(0.0m);
                taxLine.TaxId = new BusinessId();
                taxLine.TransactionId = transactionLine.TransactionId;
                taxLine.TransactionLineId = transactionLine.Id;
                taxLine.EntityMapper.Save(taxLine);
            }
            else
            {
                //// set variable taxRates to list of pos_tax entries in the pos_taxgroup table matching the taxgroupid
                TaxGroup taxGroup = BusinessRegistry.Factory.Load<TaxGroup>(taxGroupId);

                // A group id that does not load aborts posting with an exception; a group whose
                // Taxes is null only logs a warning and writes no tax lines.
                if (taxGroup == null)
                {
                    throw new VSFApplicationException(
                        string.Format("TaxGroup not found for taxGroupId {0}", taxGroupId));
                }
    
                if ( taxGroup.Taxes == null)
                {
                    Logger.LogWarning(LogCategory.POSLibrary | LogCategory.AdoConnection, 
                        "SalesOrderMapper.CreateTaxRecordsForTransactionLine",
                        "TaxGroup {0} (1) does not contain any taxes.", 
                        BusinessString.IsNullOrEmpty(taxGroup.Name) ?
                        "<Unknown>" : taxGroup.Name.ToString(), taxGroupId);
                }
                else
                {
                    // Each tax in the group gets a line with the whole taxable amount and a share
                    // of the line's SalesTax by its rate within RateRollup: SalesTax 0.90 with
                    // rates 5 and 4 and rollup 9 gives 0.50 and 0.40.
                    BusinessMoney taxableAmount = new BusinessMoney((decimal)transactionLine.Price *
                                                  (decimal)transactionLine.Quantity);
                    foreach (Tax tax in taxGroup.Taxes)
                    {
                        //// create one new record in the taxentry table in RMS.  
                        //// set taxableamount to transactionline.Price.  
                        //// set tax to transactionline.SalesTax * taxrate/taxrollup.
                        TaxLine taxLine = BusinessRegistry.Factory.CreateEntity<TaxLine>();
                        taxLine.StoreId = storeId;
                        taxLine.TaxableAmount = taxableAmount;

                        // Non-taxable lines and a zero RateRollup get zero tax; the rollup check
                        // also keeps the division from dividing by zero.
                        if (transactionLine.IsTaxable && (decimal)taxGroup.RateRollup != 0)
                        {
                            taxLine.Tax = new BusinessMoney((decimal)transactionLine.SalesTax *
                                          ((decimal) tax.TaxRate/(decimal) taxGroup.RateRollup));
                        }
                        else
                        {
                            taxLine.Tax = new BusinessMoney(0.0m);
                        }

                        taxLine.TaxId = tax.Id;
                        taxLine.TransactionId = transactionLine.TransactionId;
                        taxLine.TransactionLineId = transactionLine.Id;
                        taxLine.EntityMapper.Save(taxLine);

                        // Only taxable lines feed taxTotalList, keyed by the tax id as int, and
                        // SaveTaxTotals later rounds and books these sums.
                        if (transactionLine.IsTaxable)
                        {
                            int key = (int) tax.Id;

                            if (!taxTotalList.ContainsKey(key))
                                taxTotalList.Add(key, 0);

                            taxTotalList[key] += (decimal) taxLine.Tax;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Update the transaction based shipping information
        /// </summary>
        /// <param name="order"></param>
        /// <param name="transactionId"></param>
        private void UpdateShippingInfo(SalesOrder order, BusinessId transactionId)
        {
            // First deletes shipment rows on the transaction whose GarlavexId matches no package
            // of the order, then upserts one shipment per package that has a ShippingServiceId,
            // keyed by the package's GarlavexId. A package without a service gets no new or
            // updated row.
            using (DataAccess dataAccess = new DataAccess())
            {
                //// check to see if shipping entry row for orderid exists

                ArrayList shipments = BusinessRegistry.Factory.CreateEntity<Shipment>().EntityMapper.Search("TransactionId", transactionId);
                foreach (Shipment airShipping in shipments)
                {
                    bool foundPackage = false;
                    
                    foreach (ShipPackage package in order.Packages)
                    {
                        if (package.GarlavexId == airShipping.GarlavexId)
                        {
                            foundPackage = true;
                            break;
                        }
                    }

                    if (foundPackage == false)
                    {
                        // Remove it since it doesn't exist in the POS order.
                        airShipping.EntityMapper.DeleteEntity(airShipping, false);
                    }
                }

                //create a new shipping record for each package
                foreach (ShipPackage package in order.Packages)
                {
                    if (!BusinessType.IsNull(package.ShippingServiceId))
                    {
                        Shipment airShipping = BusinessRegistry.Factory.CreateEntity<Shipment>();
                        // An existing shipment for the package is loaded and updated; only a new
                        // one takes the package's GarlavexId and GlobalId.
                        if (!airShipping.LoadByGarlavexId(package.GarlavexId))
                        {
                            airShipping.GarlavexId = package.GarlavexId;
                            airShipping.GlobalId = package.GlobalId;
                        }
                        airShipping.TransactionId = transactionId;
                        // The history id is looked up by order and transaction; when the query
                        // returns null, Convert.ToInt32 gives 0.
                        airShipping.OrderHistoryId = GetOrderHistoryId(order.Id, transactionId);
                        // Receiver fields are copied only when the order has a receiver; otherwise
                        // a loaded shipment keeps its previous values.
                        if (order.Receiver != null)
                        {
                            airShipping.Name = order.Receiver.Name;
                            airShipping.CompanyName = order.Receiver.CompanyName;
                            airShipping.Address = order.Receiver.Address;
                            airShipping.Phone = order.Receiver.Phone;
                            airShipping.Fax = order.Receiver.Fax;
                            airShipping.EMail = order.Receiver.EMail;
                        }
                        airShipping.ServiceId = package.ShippingServiceId;

                        // The shipping service and its carrier must both exist, or the whole
                        // posting throws.
                        ShippingService shippinServiceForPackage = BusinessRegistry.Factory.Load<ShippingService>(package.ShippingServiceId);
                        if(shippinServiceForPackage == null)
                        {
                            throw new VSFApplicationException(string.Format("Shipping Service ({0}) not found",package.ShippingServiceId));
                        }

                        airShipping.Service = shippinServiceForPackage.Name;

                        ShippingCarrier airShippingForPackage = BusinessRegistry.Factory.Load<ShippingCarrier>(shippinServiceForPackage.CarrierId);
                        if(airShippingForPackage == null)
                        {
                            throw new VSFApplicationException(string.Format("Shipping Carrier ({0}) not found",shippinServiceForPackage.CarrierId));    
                        }

                        airShipping.Carrier = airShippingForPackage.Name;
                        airShipping.Charge = new BusinessMoney(0);
 
                        airShipping.TrackingNumber = package.TrackingNumber;
                        airShipping.Delivered = package.Delivered;

                        // Delivered packages always take ShippedDate. An undelivered one takes it
                        // only when RecordShippingAtPurchase is set and the order is paid in full
                        // or paid with the deposit refunded; with the flag set but the order
                        // unpaid, ShipDate keeps its loaded value, and with the flag off it is
                        // cleared.
                        if (package.Delivered)
                        {
                            airShipping.ShipDate = package.ShippedDate;
                        }
                        else if (MachineConfig.Current.RecordShippingAtPurchase)
                        {
                            if (order.PaymentStatus == PaymentStatus.PaidWithDepositRefunded ||
                                order.PaymentStatus == PaymentStatus.PaidInFull)
                            {
                                airShipping.ShipDate = package.ShippedDate;
                            }
                        }
                        else
                        {
                            airShipping.ShipDate = null;
                        }

                        airShipping.EntityMapper.Save(airShipping);
                    }
                }

                dataAccess.Complete();
            }
        }


        /// <summary>
        /// True when any transaction recalls trxId with RecallType Void.
        /// </summary>
        private bool CheckForPreviousVoid(BusinessId trxId)
        {
            ArrayList list = BusinessRegistry.Factory.CreateEntity<SalesTransaction>().EntityMapper.Search("RecallId", trxId.ToString());

            foreach (SalesTransaction transaction in list)
            {
                if (transaction.RecallType == (int)RecallType.Void)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Posts one return as a negative transaction: header with negated refund totals, customer
        /// totals, cashier, register and sales rep daily sales, one negative line per returned
        /// product plus one for package refunds, tax totals, shipment copies, refund tender
        /// entries, batch totals and a journal row. The third argument is the sale transaction's
        /// id.
        /// </summary>
        private void CreateTransactionFromReturn(SalesOrder order, OrderReturn orderReturn, BusinessId returnTrx)
        {
            Logger.LogTrace(LogCategory.POSLibrary | LogCategory.AdoConnection,
                "SalesOrderMapper.CreateTransactionFromReturn",
                "Order (GarlavexId={0}) - Creating RMS Transaction for order.",
                orderReturn.GarlavexId);

            using (DataAccess dataAccess = new DataAccess())
            {
                // A sale that already has a void recalling it gets no return transaction; the
                // scope is left without Complete.
                if (CheckForPreviousVoid(returnTrx))
                {
                    return;
                }

                BusinessMoney totalDiscount = new BusinessMoney(0);
                BusinessMoney totalSalesTax = new BusinessMoney(0);
                BusinessMoney totalRefundAmount = new BusinessMoney(0);

                // Package refunds feed the shipping return line below: packages refunding 5 and 3
                // give that line a full price of 8.
                foreach (PackageReturn pkg in orderReturn.PackageReturns)
                {
                    totalRefundAmount += pkg.Amount;
                    totalSalesTax += pkg.Tax;
                    totalDiscount += pkg.Discount;
                }

                SalesTransaction transaction = BusinessRegistry.Factory.CreateEntity<SalesTransaction>();
                transaction.ShipToId = order.ShipToId;
                transaction.GarlavexId = orderReturn.GarlavexId;
                transaction.StoreId = _storeId;
                transaction.BatchId = _batch.Id;
                transaction.CustomerId = order.CustomerId;
                transaction.CashierId = _cashierId;
                transaction.Reference = orderReturn.ReferenceNumber;
                transaction.Time = orderReturn.ReturnDate;
                // The header holds negated refund totals. RecallId links it to the sale only when
                // the sale id is non-null, and that link is what
                // GetRefundTransactionsFromTransaction follows during a delete.
                transaction.SalesTotal = (BusinessMoney)(-orderReturn.RefundTotal);
                transaction.SalesTax = (BusinessMoney)(-orderReturn.RefundTax);
                if (!BusinessType.IsNull(returnTrx))
                {
                    transaction.RecallId = returnTrx;
                    transaction.RecallType = (int)RecallType.Return;
                }
                transaction.EntityMapper.Save(transaction);

                // The customer may be null: UpdateCustomer then does nothing, and the sales rep
                // falls back to a default id.
                Customer customer = BusinessRegistry.Factory.Load<Customer>(order.CustomerId);

                //// Update the totals on the customer record
                SalesOrderMapper.UpdateCustomer(customer, orderReturn.ReturnDate, -(orderReturn.RefundTotal - orderReturn.RefundTax), -orderReturn.DiscountAmount);

                BusinessId balanceEmployualId = null;
                if (customer != null)
                {
                    balanceEmployualId = customer.SalesRepId;
                }

                if (balanceEmployualId == null)
                {
                    balanceEmployualId = new BusinessId();
                }

                //upadte dailysales for return transaction
                BusinessDateTime returnDate = new BusinessDateTime(((DateTime)orderReturn.ReturnDate).Date);
                // Cashier, register and sales rep rows drop by the full refund including tax on
                // the return's date. The supplier, department and category rows are updated per
                // line in CreateSalesReturnTransactionLine.
                UpdateDailySalesLog(returnDate, DailySalesType.Cashier, _cashierId, -orderReturn.RefundTotal);
                UpdateDailySalesLog(returnDate, DailySalesType.Register, _registerId, -orderReturn.RefundTotal);
                UpdateDailySalesLog(returnDate, DailySalesType.SalesRep, balanceEmployualId, -orderReturn.RefundTotal);

                // Collects per-tax sums from all return lines; they are booked once against the
                // negated RefundTax and dated by the order date, not the return date.
                Dictionary<int, decimal> taxTotalList = new Dictionary<int, decimal>();

                // Products
                foreach (ReturnedProduct prod in orderReturn.ReturnedProducts)
                {
                    Product product = BusinessRegistry.Factory.CreateEntity<Product>();

                    // A returned product is resolved by ProductId, then ProductGlobalId; unlike
                    // sale lines there is no LookupCode fallback, and failing both throws.
                    if (BusinessType.IsNull(prod.ProductId) || product.Load(prod.ProductId) == false)
                    {
                        if (BusinessType.IsNull(prod.ProductGlobalId) || product.LoadByGlobalId(prod.ProductGlobalId) == false)
                        {
                            throw new VSFApplicationException(
                                string.Format("Product Global ID ({0}) not found", prod.ProductGlobalId));
                        }
                    }

                    CreateSalesReturnTransactionLine(order.TaxGroupId, orderReturn.ReturnDate, transaction.Id, product, prod.FullPrice, prod.Discount, prod.Quantity, prod.RefundTax, orderReturn.ReasonId, taxTotalList);

                }

                // Shipping
                if (totalRefundAmount != 0 || totalDiscount != 0 || totalSalesTax != 0)
                {
                    // When any package refund amount, discount or tax is non-zero, one
                    // EVTSHIPSERVICE line of quantity 1 carries them with a null reason code, so
                    // with depletion on its stock takes the product-quantity branch.
                    Product product = BusinessRegistry.Factory.CreateEntity<Product>();
                    if (product.EntityMapper.LoadByExternalId(product, "LookupCode", "EVTSHIPSERVICE") == false)
                    {
                        throw new VSFApplicationException("Unable to apply shipping tax.  Item with lookup code 'EVTSHIPSERVICE' was not found.");
                    }

                    CreateSalesReturnTransactionLine(order.TaxGroupId, orderReturn.ReturnDate, transaction.Id, product, totalRefundAmount, totalDiscount, new BusinessQuantity(1f), totalSalesTax, BusinessId.Null, taxTotalList);
                }

                //// update the taxtotals table
                SaveTaxTotals(order.OrderDate, -orderReturn.RefundTax, taxTotalList);

                // Packages
                foreach (PackageReturn pkg in orderReturn.PackageReturns)
                {
                    // Only packages whose shipment was already imported are copied. Each copy is a
                    // new shipment on the return transaction with the original service, carrier
                    // and tracking number, zero charge and the return date.
                    Shipment ship = BusinessRegistry.Factory.LoadByGarlavexId<Shipment>(pkg.GarlavexId);

                    if (ship == null)
                    {
                        // Shipment has not been imported yet to POS, just go on.
                        continue;
                    }

                    Shipment airShipping = BusinessRegistry.Factory.CreateEntity<Shipment>();
                    if (ship != null)
                    {
                        airShipping.TransactionId = transaction.Id;
                        airShipping.Name = order.Receiver.Name;
                        airShipping.CompanyName = order.Receiver.CompanyName;
                        airShipping.Address = order.Receiver.Address;
                        airShipping.Phone = order.Receiver.Phone;
                        airShipping.Fax = order.Receiver.Fax;
                        airShipping.EMail = order.Receiver.EMail;
                        airShipping.ServiceId = ship.ServiceId;
                        airShipping.Service = ship.Service;
                        airShipping.Carrier = ship.Carrier;
                        airShipping.Charge = new BusinessMoney(0);
                        airShipping.ShipDate = orderReturn.ReturnDate;
                        airShipping.TrackingNumber = ship.TrackingNumber;
                    }

                    airShipping.EntityMapper.Save(airShipping);
                }

                //// Create the Refund Transaction Entry in RMS
                foreach (OrderRefund orderRefund in orderReturn.Refunds)
                {
                    //// Find refunded order tender entry to use the description and tender id of the original transaction
                    TenderEntry originalTenderEntry = null;
                    
                    // The refund is matched to the order's tender entry whose GarlavexId equals
                    // the refund's PaymentId; a refund without a match aborts the return.
                    foreach (TenderEntry entry in order.TenderEntries)
                    {
                        if (entry.GarlavexId == orderRefund.PaymentId)
                        {
                            originalTenderEntry = entry;
                            break;
                        }
                    }

                    if (originalTenderEntry == null)
                    {
                        throw new VSFApplicationException(
                            string.Format("Payment ({0}) used in return was not found.", orderRefund.PaymentId));
                    }

                    // Only refunds against captured tenders are posted. Tender totals, the batch's
                    // TotalTendered and, for Account tenders, the customer's AccountBalance change
                    // by refund.Amount, read after Refund has been set.
                    if (originalTenderEntry.Captured)
                    {
                        TenderEntry refund = BusinessRegistry.Factory.CreateEntity<TenderEntry>();
                        refund.StoreId = _storeId;
                        refund.BatchId = transaction.BatchId;
                        refund.TransactionId = transaction.Id;
                        refund.Refund = orderRefund.RefundAmount;
                        refund.TenderId = originalTenderEntry.TenderId;
                        
                        // Load related records
                        Tender tender = BusinessRegistry.Factory.Load<Tender>(originalTenderEntry.TenderId);
                        
                        if (tender != null)
                        {
                            refund.Description = tender.Name;
                            if (tender.Type == TenderType.Account)
                            {
                                customer.AccountBalance += refund.Amount;
                                customer.EntityMapper.Save(customer);
                            }
                        }

                        refund.EntityMapper.Save(refund);

                        //// update the tendertotals table
                        TenderTotals returnTenderTotal = FindTenderTotalsForBatch(refund.TenderId);

                        returnTenderTotal.TransactionCount += 1;
                        returnTenderTotal.Shift += refund.Amount;
                        returnTenderTotal.ShiftForeign += refund.AmountForeign;
                        returnTenderTotal.EntityMapper.Save(returnTenderTotal);

                        _batch.TotalTendered += refund.Amount;
                    }

                }

                // Update the batch information accordingly
                _batch.Tax -= orderReturn.RefundTax;
                // Tax and Discounts drop by the return's tax and discount, Returns drops by the
                // refund net of tax (54 - 4 = 50), and CustomerCount still rises by one.
                _batch.Discounts -= orderReturn.DiscountAmount;
                _batch.Returns -= orderReturn.RefundTotal - orderReturn.RefundTax;
                _batch.CustomerCount += 1;
                _batch.EntityMapper.Save(_batch);
                //// Create a journal entry for the customer
                CreateSaleJournalEntry(order.CustomerId, transaction.Id);
                dataAccess.Complete();
            }
        }

        /// <summary>
        /// Writes one negative transaction line: quantity and SalesTax negated, Price is fullPrice
        /// - discount, and the line is taxable only when tax is positive. The batch's
        /// CostOfGoodsSold drops by product cost times the quantity cast to int, so 2.5 units count
        /// as 2.
        /// </summary>
        private void CreateSalesReturnTransactionLine(BusinessId taxGroupId, BusinessDateTime returnDate, BusinessId transactionId, Product product, BusinessMoney fullPrice,
            BusinessMoney discount, BusinessQuantity quantity, BusinessMoney tax, BusinessId reasonCodeId, Dictionary<int, decimal> taxTotalList)
        {
            BusinessDateTime returnBasedTransactionDate = new BusinessDateTime(((DateTime)returnDate).Date);

            // Create the SalesTransactionLine for this return
            SalesTransactionLine transactionLine = BusinessRegistry.Factory.CreateEntity<SalesTransactionLine>();
            transactionLine.TransactionId = transactionId;
            transactionLine.StoreId = _storeId;
            // Returning 2 units with tax 1.60 stores quantity -2 and SalesTax -1.60, so the
            // taxable amount and tax lines written below come out negative too.
            transactionLine.Quantity = -(double)quantity;
            transactionLine.SalesTax = (BusinessMoney)(-tax);
            transactionLine.ProductId = product.Id;
            transactionLine.IsTaxable = tax > 0 ? true : false;
            transactionLine.FullPrice = fullPrice;
            transactionLine.Price = fullPrice - discount;
            transactionLine.Cost = product.Cost;
            transactionLine.EntityMapper.Save(transactionLine);

            ReasonCode reasonCode = null;

            // Stock moves only with depletion on and for inventory items. A reason code of type
            // ReturnToMainInventory sends the quantity to an OfflineInventory record; any other
            // reason, or none, adds it back to product.Quantity.
            if (_depleteInventory && InventoryProduct(product.Id ))
            {
                if (!BusinessType.IsNull(reasonCodeId))
                {
                    reasonCode = BusinessRegistry.Factory.Load<ReasonCode>(reasonCodeId);
                    if (reasonCode.ReasonType != ReasonCodeType.ReturnToMainInventory)
                    {
                        reasonCode = null;
                    }
                }

                if (reasonCode != null)
                {
                    OfflineInventory record = BusinessRegistry.Factory.CreateEntity<OfflineInventory>();
                    record.StoreId = _storeId;
                    record.ItemId = product.Id;
                    record.ReasonCodeId = reasonCode.Id;
                    record.Quantity = quantity;
                    record.EntityMapper.Save(record);
                }
                else
                {
                    product.Quantity += (float)quantity;
                    product.EntityMapper.Save(product);
                }
            }

            //add to batch cost of goods sold
            _batch.CostOfGoodsSold = (BusinessMoney)(_batch.CostOfGoodsSold - product.Cost * (decimal)(int)quantity);

            // Create the taxes for the transaction line
            CreateTaxRecordsForTransactionLine(returnDate, taxGroupId, transactionLine, taxTotalList);

            // Update Daily Sales
            BusinessMoney associatedSale = fullPrice - discount;

            // The daily amount is price minus discount, negated when quantity is zero or more: a
            // return of 2 units at 10 less 1 lowers the supplier, department and category rows by
            // 9.
            if ((double) quantity >= 0)
            {
                associatedSale = (BusinessMoney)(-associatedSale);
            }

            UpdateDailySalesLog(returnBasedTransactionDate, DailySalesType.Supplier, product.SupplierId, associatedSale);
            UpdateDailySalesLog(returnBasedTransactionDate, DailySalesType.Department, product.DepartmentId, associatedSale);
            UpdateDailySalesLog(returnBasedTransactionDate, DailySalesType.Category, product.DeptCategoryId, associatedSale);
        }

        /// <summary>
        /// Throws for a null id. Returns false when no item row matches or its ItemType is 7, true
        /// otherwise. Every call runs its own query.
        /// </summary>
        public static bool InventoryProduct(BusinessId id)
        {
            if (BusinessType.IsNull(id))
            {
                throw new VSFApplicationException("Product Not Found or Id=0");
            }

            DataSet dataSet = null;

            using (DataAccess dataAccess = new DataAccess())
            {
                string selectItemType = string.Format("SELECT ItemType FROM item where id = {0}", id);
                dataSet = dataAccess.ExecuteDataSet(selectItemType);
                dataAccess.Complete();
            }

            if (dataSet == null || dataSet.Tables == null || 
                dataSet.Tables[0].Rows == null || 
                dataSet.Tables[0].Rows.Count == 0)
            {
                return false;
            }

            //ItemType 7 is Non Inventory
            if(Convert.ToInt32(dataSet.Tables[0].Rows[0]["ItemType"]) == 7)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inserts a Journal row with TransactionType 1 at server time, using the current store,
        /// cashier and batch; DeleteJournalEntry removes rows with that type, batch and reference.
        /// </summary>
        private void CreateSaleJournalEntry(BusinessId customerId, BusinessId transactionId)
        {
            using (DataAccess dataAccess = new DataAccess())
            {
                // Create a journal entry
                StringBuilder commandBuilder = new StringBuilder("INSERT Journal (StoreID, Time, TransactionType, ReferenceID, CashierID, CustomerID, BatchNumber) ");
                commandBuilder.AppendFormat("VALUES ({0}, GETDATE(), 1, {1}, {2}, {3}, {4})",
                                            _storeId,
                                            transactionId,
                                            _cashierId,
                                            customerId,
                                            _batch.Id);
                dataAccess.Execute(commandBuilder.ToString());
                dataAccess.Complete();
            }
        }

        private BusinessId CreateOrderHistory(BusinessId orderId, BusinessId transactionId)
        {
            object value;
            using (DataAccess dataAccess = new DataAccess())
            {
                // Create an order history entry
                StringBuilder commandBuilder = new StringBuilder("INSERT OrderHistory (StoreID, BatchNumber, Date, OrderID, CashierID, TransactionNumber) ");
                commandBuilder.AppendFormat("VALUES ({0}, {1}, GETDATE(), {2}, {3}, {4}) SELECT @@IDENTITY",
                                          _storeId,
                                          _batch.Id,
                                          orderId,
                                          _cashierId,
                                          transactionId);

                value = dataAccess.ExecuteScalar(commandBuilder.ToString());
                dataAccess.Complete();
            }
            return (BusinessId)Convert.ToInt32(value);
        }

        /// <summary>
        /// Finds the history row by order and transaction; a null result converts to 0.
        /// </summary>
        private BusinessId GetOrderHistoryId(BusinessId orderId, BusinessId transactionId)
        {
            object value;
            using (DataAccess dataAccess = new DataAccess())
            {
                string cmd = string.Format("SELECT id FROM OrderHistory WHERE OrderID = {0} AND TransactionNumber = {1}",
                                          orderId,
                                          transactionId);

                value = dataAccess.ExecuteScalar(cmd);
                dataAccess.Complete();
            }
            return (BusinessId)Convert.ToInt32(value);
        }

        /// <summary>
        /// Upsert keyed by store, type, type id and date: an existing row gets amount added to
        /// Total, otherwise a row is inserted with amount as its Total. Negative amounts are how
        /// returns and deletes subtract. Callers in this class pass date-only values, so the lookup
        /// and the insert format the same date.
        /// </summary>
        private void UpdateDailySalesLog(BusinessDateTime time, DailySalesType type, BusinessId referenceId, decimal amount)
        {
            using (DataAccess dataAccess = new DataAccess())
            {
                StringBuilder commandBuilder = new StringBuilder();

                object id = dataAccess.ExecuteScalar(
                    string.Format("SELECT id FROM DailySales WHERE StoreID={0} AND Type={1} AND TypeID={2} AND Date='{3}'", _storeId, (int)type, referenceId, time));

                if (id == null)
                {
                    commandBuilder.Append("INSERT DailySales (StoreID, Date, Type, TypeID, Total) ");
                    commandBuilder.AppendFormat("VALUES ({0}, '{1}', {2}, {3}, {4})", _storeId, time, (int)type, referenceId, amount);
                }
                else
                {

                    commandBuilder.AppendFormat(
                        "UPDATE DailySales SET Total=Total+{1} WHERE ID = {0}", id, amount);
                }

                dataAccess.Execute(commandBuilder.ToString());
                dataAccess.Complete();
            }
        }


        /// <summary>
        /// Loads the tax totals entry of the batch, or prepares a new one if none exists.
        /// </summary>
        /// <param name="taxId"></param>
        /// <param name="orderDate"></param>
        private TaxTotals FindTaxTotalsForBatch(BusinessId taxId, BusinessDateTime orderDate)
        {
            object value = null;

            // Keys on store, tax, the current _batch and the date part of orderDate. A found row
            // is loaded; otherwise an unsaved entity is filled in and is created when the caller
            // saves it. DeleteEntity points _batch at the transaction's batch before calling this.
            using (DataAccess accessor = new DataAccess())
            {
                 string cmd = string.Format("SELECT id FROM TaxTotals WHERE StoreId = {0} AND TaxId = {1} AND BatchNumber = {2} AND Date = '{3}'", 
                     _storeId, taxId, _batch.Id, ((DateTime)orderDate).Date);

                value = accessor.ExecuteScalar(cmd);
                accessor.Complete();

            }

            TaxTotals taxTotals = BusinessRegistry.Factory.CreateEntity<TaxTotals>();
            if (value != null)
            {
                // The tax entry was found, populate it
                taxTotals.Load((BusinessId)(int)value);
            }
            else
            {
                // The tax entry was not found, populate it with relevant information
                taxTotals.StoreId = _storeId;
                taxTotals.BatchId = _batch.Id;
                taxTotals.TaxId = taxId;
                taxTotals.Date = new BusinessDateTime(((DateTime)orderDate).Date);
            }
            return taxTotals;
        }

        /// <summary>
        /// Loads the tender total entry of the batch, or prepares a new one if none exists.
        /// </summary>
        /// <param name="tenderId"></param>
        private TenderTotals FindTenderTotalsForBatch(BusinessId tenderId)
        {
            object value = null;
            // Same pattern as the tax totals lookup, keyed on store, tender and the current
            // _batch, without a date.
            using (DataAccess accessor = new DataAccess())
            {
                string cmd = string.Format(
                                                    "SELECT id FROM TenderTotals WHERE StoreId = {0} AND TenderId = {1} AND BatchNumber = {2}",
                                                    _storeId, tenderId, _batch.Id);

                value = accessor.ExecuteScalar(cmd);
                accessor.Complete();
            }

            TenderTotals tenderTotals = BusinessRegistry.Factory.CreateEntity<TenderTotals>();
            if (value != null)
            {
                // The tender total entry was found, so we just need to update it accordingly.
                tenderTotals.Load((BusinessId)(int)value);
            }
            else
            {
                // The tender total entry doesn't exist, we need to create one
                tenderTotals.StoreId = _storeId;
                tenderTotals.BatchId = _batch.Id;
                tenderTotals.TenderId = tenderId;
            }
            return tenderTotals;
        }

        /// <summary>
        /// Returns the shipping row id for a transaction number, or 0 when none exists; the cast
        /// expects the column to come back as int.
        /// </summary>
        public int GetShippingId(int transactionNumber)
        {
            using (DataAccessReader accessor = new DataAccessReader())
            {
                object value = accessor.ExecuteScalar(string.Format("select Id from shipping where TransactionNumber = {0}", transactionNumber));
                if (value != null)
                {
                    return (int)value;
                }
            }
            return 0;
        }

        /// <summary>
        /// Defect#194 Updating order shipped information.
        /// </summary>
        /// <param name="order"></param>
        public void MarkOrderAsShipped(SalesOrder order)
        {
            // Only checks whether a sale transaction recalls the order: if one exists it throws
            // NotSupportedException, otherwise it logs and returns without changing anything.
            Logger.LogTrace(LogCategory.POSLibrary | LogCategory.AdoConnection,
                "SalesOrderMapper.MarkOrderAsShipped",
                "Marking order (GarlavexId={0}) as shipped.",
                order.GarlavexId);

            using (DataAccess dataAccess = new DataAccess())
            {
                object transactionNumber = dataAccess.ExecuteScalar(
                    string.Format(
                        "select TransactionNumber from [transaction] where RecallType = {0} and RecallID = {1}",
                        (int) RecallType.Order, (int) order.Id));

                // Transaction exist and needs work for shipping updates.
                if (transactionNumber != null)
                {
                    throw new NotSupportedException("MarkOrderAsShipped");
                }
            }

            Logger.LogTrace(LogCategory.POSLibrary | LogCategory.AdoConnection,
                "SalesOrderMapper.MarkOrderAsShipped",
                "Order (GarlavexId={0}) marked as shipped.",
                order.GarlavexId);

        }

        /// <summary>
        /// Releases committed quantity for all of the order's entries in one SQL update that skips
        /// ItemType 7, then deletes the order through the base mapper.
        /// </summary>
        private void DeleteOrder(SalesOrder order)
        {
            using (DataAccess dataAccess = new DataAccess())
            {
                //update committed qty
                string sql = string.Format(@"
                        update Item Set QuantityCommitted = QuantityCommitted - OE.QuantityOnOrder
                        from Item I
	                        join OrderEntry OE
		                        on OE.ItemId = I.Id
                        where OE.OrderId = {0}
                        and I.ItemType <> 7 -- Non-Inventory item
                        ", (int)order.Id);
                dataAccess.Execute(sql);
                
                base.DeleteEntity(order, false);

                dataAccess.Complete();
            }
        }

        /// <summary>
        /// An order with a null Id was never stored, so success is reported without touching the
        /// database. Otherwise the store id and deplete flag are reset from the order's channel;
        /// register and cashier keep the values from the last Save.
        /// </summary>
        public override void DeleteEntity(Entity entity, bool fMarkDeletedEntity)
        {
            SalesOrder order = (SalesOrder)entity;
            if (BusinessType.IsNull(order.Id))
            {
                order.SetSyncResult(DataSyncResult.Success);
                return;
            }

            _storeId = BusinessRegistry.LocalConfiguration.StoreId;
            _depleteInventory = DepleteInventoryFromSalesChannel(order.SalesChannel);
            using (DataAccess accessor = new DataAccess())
            {
                object trxNumber = accessor.ExecuteScalar(
                    string.Format("SELECT transactionnumber FROM [transaction] WHERE recalltype = {0} AND recallid = {1}",
                    (int)RecallType.Order, (int)order.Id));

                // When a sale transaction recalls this order, it and every return recalling it are
                // reversed before the order rows go.
                if (trxNumber != null)
                {
                    int trxId = (int)trxNumber;
                    
                    // Delete the sales order transaction
                    SalesTransaction salesTransaction = BusinessRegistry.Factory.Load<SalesTransaction>(new BusinessId(trxId));

                    // Retrieve the batch of the sale transaction
                    TransactionBatch batch = GetBatchFromTransaction(salesTransaction);
                    _batch = batch;   // the totals lookups below read the batch of the transaction

                    // Reversal runs lines (stock, cost, daily sales), then tenders, tax lines,
                    // history and journal; batch changes build up in memory and are saved once
                    // after all five.
                    DeleteTransactionLines(batch, salesTransaction);
                    DeleteTenderEntries(batch, salesTransaction);
                    DeleteTaxLines(batch, salesTransaction);
                    DeleteOrderHistory(batch, salesTransaction);
                    DeleteJournalEntry(batch, salesTransaction);
                    batch.EntityMapper.Save(batch);

                    // Returns are found by RecallType Return and RecallId equal to the sale's
                    // number, and each is reversed against the batch it was posted in.
                    List<SalesTransaction> refundTransactions = this.GetRefundTransactionsFromTransaction(salesTransaction);
                    foreach (SalesTransaction refundTransaction in refundTransactions)
                    {
                        // Retrieve the batch of the refund transaction
                        batch = GetBatchFromTransaction(refundTransaction);
                        _batch = batch;

                        DeleteTransactionLines(batch, refundTransaction);
                        DeleteTenderEntries(batch, refundTransaction);
                        DeleteTaxLines(batch, refundTransaction);
                        DeleteOrderHistory(batch, refundTransaction);
                        DeleteJournalEntry(batch, refundTransaction);
                        batch.EntityMapper.Save(batch);
                    }
                }

                // Lines are deleted from the in-memory list, so the order must carry its lines;
                // LoadById fills them.
                foreach (OrderLine line in order.OrderLines)
                {
                    line.EntityMapper.DeleteEntity(line, false);
                }

                base.DeleteEntity(entity, fMarkDeletedEntity); // delete entity always does dirty deletion

                accessor.Complete();
            }
        }

        private TransactionBatch GetBatchFromTransaction(SalesTransaction trx)
        {
            // Returns null when the batch does not load.
            TransactionBatch batch = BusinessRegistry.Factory.Load<TransactionBatch>(trx.BatchId);
            
            return batch;
        }

        /// <summary>
        /// Loads every return transaction that recalls trx; an empty result gives an empty list.
        /// </summary>
        private List<SalesTransaction> GetRefundTransactionsFromTransaction(SalesTransaction trx)
        {
            List<SalesTransaction> tempList = new List<SalesTransaction>();
            
            using (DataAccess dataAccess = new DataAccess())
            {
                DataSet ds = dataAccess.ExecuteDataSet(string.Format("SELECT transactionnumber FROM [transaction] WHERE recalltype = {0} AND recallid = {1}",
                    (int)RecallType.Return, (int)trx.Id));

                if ( ds != null && ds.Tables != null && ds.Tables.Count > 0 )
                {
                    DataColumn transactionId = ds.Tables[0].Columns["transactionnumber"];
                    foreach(DataRow row in ds.Tables[0].Rows )
                    {
                        SalesTransaction refundTransaction = BusinessRegistry.Factory.Load<SalesTransaction>(new BusinessId((int)row[transactionId]));
                        tempList.Add(refundTransaction);
                    }
                }

                dataAccess.Complete();
            }
            
            return tempList;
        }

        /// <summary>
        /// One query for the ids in transactionentry, then one entity load per row.
        /// </summary>
        private List<SalesTransactionLine> GetTransactionEntriesFromTransaction(SalesTransaction trx)
        {
            List<SalesTransactionLine> tempList = new List<SalesTransactionLine>();
            using(DataAccess dataAccess = new DataAccess())
            {
                DataSet ds = dataAccess.ExecuteDataSet(string.Format("SELECT id FROM [transactionentry] WHERE transactionnumber = {0}", (int)trx.Id));
                if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
                {
                    DataColumn id = ds.Tables[0].Columns["id"];
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        SalesTransactionLine trxEntry = BusinessRegistry.Factory.Load<SalesTransactionLine>(new BusinessId((int)row[id]));
                        tempList.Add(trxEntry);
                    }
                }

                dataAccess.Complete();
            }

            return tempList;
        }

        /// <summary>
        /// One query for the ids in tenderentry, then one entity load per row.
        /// </summary>
        private List<TenderEntry> GetTenderEntriesFromTransaction(SalesTransaction trx)
        {
            List<TenderEntry> tempList = new List<TenderEntry>();
            using(DataAccess dataAccess = new DataAccess())
            {
                DataSet ds = dataAccess.ExecuteDataSet(string.Format("SELECT id FROM [tenderentry] WHERE transactionnumber = {0}", (int)trx.Id));
                if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
                {
                    DataColumn id = ds.Tables[0].Columns["id"];
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        TenderEntry trxEntry = BusinessRegistry.Factory.Load<TenderEntry>(new BusinessId((int)row[id]));
                        tempList.Add(trxEntry);
                    }
                }

                dataAccess.Complete();
            }

            return tempList;
        }
        /// <summary>
        /// One query for the ids in taxentry, then one entity load per row.
        /// </summary>
        private List<TaxLine> GetTaxLinesFromTransaction(SalesTransaction trx)
        {
            List<TaxLine> tempList = new List<TaxLine>();
            using (DataAccess dataAccess = new DataAccess())
            {
                DataSet ds = dataAccess.ExecuteDataSet(string.Format("SELECT id FROM [taxentry] WHERE transactionnumber = {0}", (int)trx.Id));
                if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
                {
                    DataColumn id = ds.Tables[0].Columns["id"];
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        TaxLine trxEntry = BusinessRegistry.Factory.Load<TaxLine>(new BusinessId((int)row[id]));
                        tempList.Add(trxEntry);
                    }
                }

                dataAccess.Complete();
            }

            return tempList;
        }

        private void DeleteTransactionLines(TransactionBatch batch, SalesTransaction trx)
        {
            List<SalesTransactionLine> transactionEntryList = this.GetTransactionEntriesFromTransaction(trx);

            foreach (SalesTransactionLine entry in transactionEntryList)
            {
                DeleteTransactionLine(batch, trx, entry);
            }
        }

        /// <summary>
        /// Reverses one posted line: adds line.Quantity back to stock (negative for return lines,
        /// so reversing a return removes stock again) and lowers the batch's cost by cost times
        /// quantity. A sale line of 2 at price 10 puts 2 units back and lowers the supplier,
        /// department, category, sales rep and register rows for the transaction's date by 10.
        /// </summary>
        private void DeleteTransactionLine(TransactionBatch batch, SalesTransaction trx, SalesTransactionLine line)
        {
            //// update the inventory
            Product p = BusinessRegistry.Factory.Load<Product>(line.ProductId);
            if (_depleteInventory && InventoryProduct(line.ProductId ))
            {
                p.Quantity += line.Quantity;
                p.EntityMapper.Save(p);
            }
            
            batch.CostOfGoodsSold = (BusinessMoney)(batch.CostOfGoodsSold - p.Cost * (decimal)line.Quantity);

            BusinessId customerBalanceEmployeeOrderId = BusinessId.Null;
            if (!BusinessType.IsNull(trx.CustomerId)) 
            {
                Customer customer = BusinessRegistry.Factory.Load<Customer>(trx.CustomerId);
                if (customer != null)
                {
                    customerBalanceEmployeeOrderId = customer.SalesRepId;
                }
            }

            BusinessDateTime transactionDate = new BusinessDateTime(trx.Time.Value.Date);
            UpdateDailySalesLog(transactionDate, DailySalesType.Supplier, p.SupplierId, -line.Price);
            UpdateDailySalesLog(transactionDate, DailySalesType.Department, p.DepartmentId, -line.Price);
            UpdateDailySalesLog(transactionDate, DailySalesType.Category, p.DeptCategoryId, -line.Price);
            UpdateDailySalesLog(transactionDate, DailySalesType.SalesRep, customerBalanceEmployeeOrderId, -line.Price);
            UpdateDailySalesLog(transactionDate, DailySalesType.Register, batch.RegisterId, -line.Price);

            line.EntityMapper.DeleteEntity(line, false); // delete entity always does dirty deletion
        }

        /// <summary>
        /// Each tender entry takes 1 off TransactionCount and its Amount off Shift, ShiftForeign
        /// and the batch's TotalTendered before it is deleted. The totals lookup reads _batch, so
        /// that field must already point at the same batch.
        /// </summary>
        private void DeleteTenderEntries(TransactionBatch batch, SalesTransaction trx)
        {
            //// Delete the tenderentry records
            List<TenderEntry> tenderEntries = GetTenderEntriesFromTransaction(trx);
            foreach(TenderEntry entry in tenderEntries)
            {
                TenderTotals totals = FindTenderTotalsForBatch(entry.TenderId);
                totals.TransactionCount -= 1;
                totals.Shift -= entry.Amount;
                totals.ShiftForeign -= entry.Amount;

                batch.TotalTendered -= entry.Amount;
                totals.EntityMapper.Save(totals);

                entry.EntityMapper.DeleteEntity(entry, false);
            }
        }

        /// <summary>
        /// Each tax line is taken off its TaxTotals row before the line itself is deleted.
        /// </summary>
        private void DeleteTaxLines(TransactionBatch batch, SalesTransaction trx)
        {
            // Delete tax entry records
            List<TaxLine> taxLines = GetTaxLinesFromTransaction(trx);
            foreach(TaxLine taxLine in taxLines )
            {
                DeleteFromTaxTotals(batch, trx, taxLine);
                taxLine.EntityMapper.DeleteEntity(taxLine, false);
            }
        }

        /// <summary>
        /// For sale transactions Time is the order date, the same date SaveTaxTotals used, so the
        /// lookup reaches the row the sale added to.
        /// </summary>
        private void DeleteFromTaxTotals(TransactionBatch batch, SalesTransaction trx, TaxLine taxLine)
        {
            // Update tax entry records
            TaxTotals taxTotals = this.FindTaxTotalsForBatch(taxLine.TaxId, new BusinessDateTime(trx.Time.Value.Date));
            taxTotals.Tax -= taxLine.Tax;

            taxTotals.EntityMapper.Save(taxTotals);
        }

        /// <summary>
        /// Lowers the loaded customer's TotalSales by the transaction total and TotalVisits by one;
        /// a null customer id or a customer that does not load is a no-op.
        /// </summary>
        private void DeleteFromCustomerTotals(TransactionBatch batch, SalesTransaction trx)
        {
            if(BusinessType.IsNull(trx.CustomerId))
            {
                return;
            }

            Customer customer = BusinessRegistry.Factory.Load<Customer>(trx.CustomerId);

            if (customer == null)
            {
                return;
            }

            customer.TotalSales -= trx.SalesTotal;
            customer.TotalVisits -= 1;
        }

        /// <summary>
        /// Removes history rows of this batch and transaction number.
        /// </summary>
        private void DeleteOrderHistory(TransactionBatch batch, SalesTransaction trx)
        {
            using (DataAccess dataAccess = new DataAccess())
            {
                string sql = string.Format("DELETE [orderhistory] WHERE batchnumber = {0} AND transactionnumber = {1}",
                    (int)batch.Id, (int)trx.Id);

                dataAccess.Execute(sql);
                dataAccess.Complete();
            }
        }

        /// <summary>
        /// Removes journal rows of this batch with transaction type 1 that reference the
        /// transaction.
        /// </summary>
        private void DeleteJournalEntry(TransactionBatch batch, SalesTransaction trx)
        {
            using (DataAccess dataAccess = new DataAccess())
            {
                string sql = string.Format("DELETE [journal] WHERE batchnumber = {0} AND transactiontype = 1 AND referenceid = {1}",
                    (int)batch.Id, (int)trx.Id);

                dataAccess.Execute(sql);
                dataAccess.Complete();
            }
        }

        /// <summary>
        /// True, with that package's tracking number, for the first package that has a positive
        /// charge and is delivered; null Packages or no such package gives false and a null
        /// tracking number.
        /// </summary>
        private bool HasOrderBeenDeliviered(SalesOrder order, out string trackingNumber)
        {
            trackingNumber = null;
            
            if (order.Packages != null)
            {
                foreach (ShipPackage package in order.Packages)
                {
                    if (package.ShippingCharge > 0 && package.Delivered)
                    {
                        trackingNumber = (string)package.TrackingNumber;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Column aliases match propertyNames for PerformQuery. Rows are shipments, reached through
        /// their history row, whose order and package are both mapped, whose package is not yet
        /// delivered and whose tracking number is not empty.
        /// </summary>
        public DataSet GetNewShippedWorkOrders()
        {
            string[] propertyNames = { "OrderId", "PackageGarlavexId", "ShipTrackingNumber" };
            string sql;

            sql = "select a.OrderID as OrderId, es.GarlavexId as PackageGarlavexId, b.TrackingNumber as ShipTrackingNumber from OrderHistory a Join Shipping b on a.ID = b.OrderHistoryID JOIN garlavex_SalesOrder c ON a.OrderID = c.RMSId JOIN garlavex_Shipping es ON b.ID = es.RMSId WHERE es.Delivered = 0 AND b.TrackingNumber <> ''";
        
            return PerformQuery(sql, propertyNames);
        }

        #endregion

        #region property accessors

        /// <summary>
        /// Reads the register's current batch number; a null register id or a missing register
        /// throws. When the number is null or its batch does not load, a new batch is opened now,
        /// saved and written back to the register, so the next call finds it.
        /// </summary>
        private static TransactionBatch GetOpenBatchByRegisterId(BusinessId registerId)
        {
            if (BusinessType.IsNull(registerId))
            {
                throw new VSFApplicationException("Invalid register id");
            }

            string sqlcmd = string.Format("SELECT currentbatchnumber FROM register WHERE id = '{0}'",
                                              registerId.ToString());

            using (DataAccess dataAccess = new DataAccess())
            {
                object value = dataAccess.ExecuteScalar(sqlcmd);

                if (value == null)
                {
                    throw new VSFApplicationException(
                        string.Format("Register ({0}) was not found", registerId.ToString()));
                }
                
                int batchId = Convert.ToInt32(value);
                BusinessId batchNumber = new BusinessId(batchId);
                TransactionBatch batch = null;
                if (!BusinessType.IsNull(batchNumber))
                {
                    batch = BusinessRegistry.Factory.Load<TransactionBatch>(batchNumber);
                }
                if (batch == null)
                {
                    batch = BusinessRegistry.Factory.CreateEntity<TransactionBatch>();
                    batch.RegisterId = registerId;
                    batch.OpeningTime = new BusinessDateTime(DateTime.Now);
                    batch.EntityMapper.Save(batch);
                    sqlcmd = string.Format("UPDATE register SET currentbatchnumber = '{0}' WHERE id = '{1}'",
                                           batch.Id.ToString(), registerId.ToString());
                    dataAccess.Execute(sqlcmd);
                }

                dataAccess.Complete();

                return batch;
            }
        }

        #endregion

        // static methods

        private static BusinessId RegisterIdFromSalesChannel(SalesChannel channel)
        {
            // The channel's integer value indexes the per-channel register ids in MachineConfig;
            // the cashier and deplete helpers below index their values the same way.
            return new BusinessId(MachineConfig.Current.RegisterId[(int) channel]);
        }

        private static BusinessId CashierIdFromSalesChannel(SalesChannel channel)
        {
            return new BusinessId(MachineConfig.Current.CashierId[(int)channel]);
        }

        private static bool DepleteInventoryFromSalesChannel(SalesChannel channel)
        {
            return MachineConfig.Current.DepleteInventory[(int)channel];
        }

        //variables
        private const int WorkOrderType = 2;  // what defines who work order is.            
        /// <summary>
        /// Static, so its value is shared by all instances; only GetCashierPassword sets it.
        /// </summary>
        private static string cashierPassword;
        /// <summary>
        /// Set by Save and DeleteEntity and read by every posting helper for store ids in rows and
        /// queries.
        /// </summary>
        private BusinessId _storeId;
        /// <summary>
        /// Set by Save from the channel; used in DailySales register rows.
        /// </summary>
        private BusinessId _registerId;
        /// <summary>
        /// Set by Save from the channel; stamped on transactions, history, journal, transfer log
        /// and cashier DailySales rows.
        /// </summary>
        private BusinessId _cashierId;
        /// <summary>
        /// The register's open batch during Save; DeleteEntity replaces it with each transaction's
        /// own batch so the totals lookups reach the rows that transaction changed.
        /// </summary>
        private TransactionBatch _batch;
        /// <summary>
        /// Set by Save and DeleteEntity from the channel; gates every stock change in this class
        /// except DeleteOrder's SQL update.
        /// </summary>
        private bool _depleteInventory;

    }
}
