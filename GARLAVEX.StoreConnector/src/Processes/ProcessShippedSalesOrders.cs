/*
 * Marks local sales orders as shipped using the rows returned by GetNewShippedWorkOrders. For each
 * row with a package GarlavexId, it loads the order by local id and the shipment by GarlavexId.
 * Only when both exist and the order is still Open does it set the tracking number and Shipped
 * status, call MarkOrderAsShipped, save the order, and then flag the shipment delivered and save
 * it. An error on one order is logged and the loop moves to the next row.
 */
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.Services;
using System.Data;

namespace GARLAVEX.StoreConnector.Processes
{
    /// <summary>
    /// Description of ProcessShippedSalesOrders.
    /// </summary>
    public class ProcessShippedSalesOrders : GARLAVEX.RetailFramework.BusinessProcess
    {
        private CentralProtocol _central;

        public ProcessShippedSalesOrders(CentralProtocol central)
        {
            _central = central;
        }

        public override bool IsProcessReady()
        {
            // Always ready; Execute returns early when the query yields no rows.
            return true;
        }

        public override void Execute()
        {
            // A blank order used only to reach its query object.
            SalesOrder dummy = BusinessRegistry.Factory.CreateEntity<SalesOrder>();
            DataSet ds = dummy.Query.GetNewShippedWorkOrders();
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                return;
            }

            OrderService orderService = new OrderService();

            foreach (DataRow r in ds.Tables[0].Rows)
            {
                // OrderId and PackageGarlavexId must hold integers. These casts sit outside the
                // try below, so a failing cast ends the whole loop. ShipTrackingNumber becomes
                // null when the column is not a string.
                int orderId = (int)r["OrderId"];
                string tracking = r["ShipTrackingNumber"] as string;
                BusinessId packageGarlavexId = new BusinessId((int)r["PackageGarlavexId"]);

                // Confirm that the node has the same record as central
                if (BusinessType.IsNull(packageGarlavexId) == false)
                {
                    SalesOrder order = BusinessRegistry.Factory.Load<SalesOrder>(new BusinessId(orderId));
                    Shipment shipment = BusinessRegistry.Factory.LoadByGarlavexId<Shipment>(packageGarlavexId);
                    // Orders no longer Open are skipped, so a row for an order already saved as
                    // Shipped is not processed again.
                    if (order != null && shipment != null && order.ShipStatus == ShipStatus.Open)
                    {
                        try
                        {
                            // Central is notifying the node that the order as been shipped
                            order.ShipTrackingNumber = new BusinessString(tracking);
                            order.ShipStatus = ShipStatus.Shipped;
                            orderService.MarkOrderAsShipped(order, packageGarlavexId);

                            // And Save..
                            order.EntityMapper.Save(order);
                            // The shipment is flagged delivered only after the order save
                            // succeeds; if that save throws, the shipment is left unchanged.
                            shipment.Delivered = true;
                            shipment.EntityMapper.Save(shipment);
                        }
                        catch (System.Exception ex)
                        {
                            Logger.LogError(LogCategory.Application,
                                            "ProcessShippedSalesOrders.Execute",
                                            "Error trying to Update the shipment stauts to Central Order Id={0}, GarlavexId={1}.  Exception={2}",
                                            BusinessId.ToString(order.Id),
                                            BusinessId.ToString(order.GarlavexId),
                                            ex.Message);
                        }

                    }
                }
            }
        }
    }

}
