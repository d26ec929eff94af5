namespace GARLAVEX.RetailFramework.Services
{
	using System;
	using System.Xml.XPath;
	using System.IO;
	using System.Data;
    using GARLAVEX.RetailFramework;
	using GARLAVEX.RetailFramework.Logging;
	using GARLAVEX.RetailFramework.CentralWebService;
	using GARLAVEX.RetailFramework.Entities;
	using GARLAVEX.RetailFramework.DB;

	/// <summary>
	/// Provides centralized ShipService services that can be used with other client 
	/// framework modules.
	/// </summary>
	public class ShipService : ServiceBase
	{
		/// <summary>
		/// Gets Shipping options for given source and destination.
		/// </summary>
		/// <param name="order">Order whose line item to ship</param>
		/// <returns>CShipOptionsOut that contains all possible options.</returns>
		public CShipOptionsOut GetShippingOptions(SalesOrder order)
		{
			if (order == null)
			{
				throw new ArgumentNullException("order");
			}

			CShipOptionsIn request = new CShipOptionsIn();
			VSFStatus status = VSFStatus.GetCurrent();
			request.SiteID = status.SiteId;
			request.SiteKey = status.SiteKey;
			request.AccessKey = status.AccessKey;

			Logger.LogTrace(LogCategory.Orders, "ShipService.GetShippingOptions", 
				"Request: SiteId={0}", request.SiteID);

			SetOrderParameters(request, order);

			Central centralws = GlobalRegistry.GetCentralWebService();
			CShipOptionsOut response = centralws.ShippingOptions(request);

			Logger.LogTrace(LogCategory.Orders, "ShipService.GetShippingOptions", 
				"Response: ResultCode={0}", response.ResultCode);

			return response;
		}

		/// <summary>
		/// Sends a request to server to check if the passed orderId is compliant for the given action
		/// </summary>
		public CComplianceOut CheckOrderCompliance(CTRLComplianceAction action, int orderId)
		{
			CComplianceIn request = new CComplianceIn();

			request.Action = action.ToString();
			VSFStatus status = VSFStatus.GetCurrent();
			request.SiteID = status.SiteId;
			request.SiteKey = status.SiteKey;
			request.AccessKey = status.AccessKey;
			request.OrderID = orderId;

			Logger.LogTrace(LogCategory.Orders, "ShipService.CheckOrderCompliance",
				"Request: OrderId={2}, Action={0}, SiteId={1}", request.Action, request.SiteID, request.OrderID);

			Central centralws = GlobalRegistry.GetCentralWebService();
			CComplianceOut response = centralws.ShippingCompliance(request);

			Logger.LogTrace(LogCategory.Orders, "ShipService.CheckOrderCompliance",
				"Resposne: OrderId={0}, ResultCode={1}, Passed={2}", request.OrderID, response.ResultCode, response.Passed);

			return response;
		}

		#region Private Methods

		private void SetOrderParameters(CShipOptionsIn request, SalesOrder order)
		{
			OrderService service = new OrderService();

			string xml = service.SerializeOrder(order);
			XPathDocument doc = new XPathDocument(new StringReader(xml));

			// Extract receiver and items from order
			XPathNavigator nav = doc.CreateNavigator();
			request.Receiver = GetReceiver(nav);
			request.Items = GetItems(nav);

			Logger.LogNotice(LogCategory.Orders, request.Receiver);
		}

		private string GetItems(XPathNavigator nav)
		{
			XPathNodeIterator iter = nav.Select("/SalesOrders/SalesOrder/Items");
			iter.MoveNext();
			return iter.Current.OuterXml;
		}

		private string GetReceiver(XPathNavigator nav)
		{
			XPathNodeIterator iter = nav.Select("/SalesOrders/SalesOrder/Receiver");
			iter.MoveNext();
			return iter.Current.OuterXml;
		}
		#endregion
	}
}
