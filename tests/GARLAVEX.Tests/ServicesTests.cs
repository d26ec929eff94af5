/*
 * Exercises the shipping, compliance, card, gift card, discount, order, entity sync, location,
 * loyalty and web store services end to end through their public calls. It then checks results
 * either from the returned objects or from the last request the central service logged for a
 * method. Tests that export entities first register a broker once per process, so the keys central
 * issues are in the saved status before any export. Entities are built through the business
 * factory and saved locally where a service reads them back from the store. Unique suffixes keep
 * records from different tests and runs apart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GARLAVEX.AppConnectors.RMS;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Services;
using Xunit;

namespace GARLAVEX.Tests
{
	/// <summary>
	/// The framework's services through their public calls, against the central stand-in
	/// (bash stubs/start.sh), which computes each answer from the request.
	/// </summary>
	public class ServicesTests
	{
		/// <summary>
		/// Folder the central service writes its data and call logs into; tests also drop input
		/// files here, such as the shipping table.
		/// </summary>
		static readonly string CentralData = TestStore.CentralData;

		/// <summary>
		/// xUnit creates a new instance for each test, so the store is installed again before every
		/// test.
		/// </summary>
		public ServicesTests()
		{
			TestStore.InstallRms();
		}

		/// <summary>
		/// Drops the first six digits of the tick count and keeps the faster-changing tail. Two
		/// calls within the same tick return the same text.
		/// </summary>
		static string Unique() { return DateTime.Now.Ticks.ToString().Substring(6); }

		/// <summary>
		/// Returns the last entry of the method's call log, from its final "# " marker to the end
		/// of the file. A log with no marker makes LastIndexOf return -1, and Substring then
		/// throws.
		/// </summary>
		static string LastCall(string method)
		{
			string log = File.ReadAllText(Path.Combine(CentralData, "calls", method + ".log"));
			return log.Substring(log.LastIndexOf("# ", StringComparison.Ordinal));
		}

		/// <summary>
		/// Returns null when the stored value is not a UserAlert, so a failed assertion can still
		/// show it as a message.
		/// </summary>
		static string Alert(EventContext context)
		{
			UserAlert alert = context.Dictionary["UserAlert"] as UserAlert;
			return alert == null ? null : alert.Message;
		}

		/// <summary>
		/// Static, so registration happens once for the whole test run, not once per test instance.
		/// </summary>
		static bool registered;

		/// <summary>Registers a broker with central and keeps its keys in the store, as the broker does.</summary>
		static void RegisterBroker()
		{
			// Later callers reuse the broker and keys that the first call saved.
			if (registered) return;
			// A fresh RemoteID keeps each run's registration distinct at central.
			CRegOut reg = GlobalRegistry.GetCentralWebService().Register(new CRegIn { SiteID = 1, SiteKey = "SITE-1", RemoteID = "svc-" + Unique() });
			Assert.Equal(CTRLResult.Success, reg.ResultCode);
			// Broker, broker key and access key come from central's reply and are saved with the
			// site values. Exports in later tests rely on them.
			VSFStatus status = VSFStatus.GetCurrent();
			status.SiteId = 1;
			status.SiteKey = "SITE-1";
			status.BrokerId = reg.BrokerID;
			status.BrokerKey = reg.BrokerKey;
			status.AccessKey = reg.AccessKey;
			status.Save();
			registered = true;
		}

		/// <summary>
		/// Saves the customer locally before returning it, so it has a local Id before any export
		/// or lookup.
		/// </summary>
		static Customer NewCustomer(string last)
		{
			Customer customer = BusinessRegistry.Factory.CreateEntity<Customer>();
			customer.FirstName = new BusinessString("Ada");
			customer.LastName = new BusinessString(last);
			customer.Phone = new Phone("555-0100");
			customer.EntityMapper.Save(customer);
			return customer;
		}

		/// <summary>
		/// Builds an unsaved order whose purchaser lives in Springfield. Each item becomes one line
		/// of quantity 1 at 10. With no items the order has no lines.
		/// </summary>
		static SalesOrder NewOrder(params string[] items)
		{
			SalesOrder order = BusinessRegistry.Factory.CreateEntity<SalesOrder>();
			PartySummary purchaser = new PartySummary();
			purchaser.FirstName = new BusinessString("Ada");
			purchaser.LastName = new BusinessString("Lovelace");
			purchaser.Phone = new Phone("555-0100");
			purchaser.Address = new Address();
			purchaser.Address.Address1 = "12 Vine St";
			purchaser.Address.City = "Springfield";
			purchaser.Address.Zip = "12345";
			order.Purchaser = purchaser;
			foreach (string item in items)
			{
				OrderLine line = BusinessRegistry.Factory.CreateEntity<OrderLine>();
				line.Description = new BusinessString(item);
				line.QuantityOrdered = new BusinessQuantity(1);
				line.FullPrice = line.Price = new BusinessMoney(10m);
				order.AddOrderLine(line);
			}
			return order;
		}

		[Fact]
		public void ShippingOptionsAreChargedPerItemOfTheOrder()
		{
			// Writes the shipping table central reads for this request.
			File.WriteAllText(Path.Combine(CentralData, "shipping.txt"), "7|UPS|Ground|5.00|1.50\n");
			CShipOptionsOut options = new ShipService().GetShippingOptions(NewOrder("Mug", "Plate"));

			Assert.Equal(CTRLResult.Success, options.ResultCode);
			// The expected 8.00 is 5.00 plus 1.50 for each of the order's two lines.
			Assert.Equal(8.00m, Assert.Single(options.ShipOptions).Charge);
			// The purchaser's city must appear in the request sent to central.
			Assert.Contains("Springfield", LastCall("ShippingOptions"));
		}

		[Fact]
		public void OrderComplianceNeedsAnOrder()
		{
			ShipService service = new ShipService();
			// Order 42 passes, and central's message names it. Order 0 fails under CaptureOrder.
			CComplianceOut passed = service.CheckOrderCompliance(CTRLComplianceAction.OrderShipped, 42);
			CComplianceOut failed = service.CheckOrderCompliance(CTRLComplianceAction.CaptureOrder, 0);

			Assert.True(passed.Passed);
			Assert.Equal("Order 42 may be shipped", passed.StatusMsg);
			Assert.False(failed.Passed);
		}

		[Fact]
		public void CreditCardChargeThenCancelOfThatTransaction()
		{
			CreditCardResponse charge = CreditCardService.Execute(new CreditCardRequest(CreditCardAction.Charge) { Amount = 25m, CardNumber = "4111111111111111" });
			Assert.True(charge.Success, charge.Message);

			// The cancel quotes the charge's TransactionId and must get back an id of its own.
			CreditCardResponse cancel = CreditCardService.Execute(new CreditCardRequest(CreditCardAction.Cancel) { CardNumber = "4111111111111111", TransactionId = charge.TransactionId });
			// This card differs from the accepted one only in its last digit. Central declines it
			// with result code "DataErr".
			CreditCardResponse declined = CreditCardService.Execute(new CreditCardRequest(CreditCardAction.Charge) { Amount = 5m, CardNumber = "4111111111111112" });

			Assert.True(cancel.Success, cancel.Message);
			Assert.NotEqual(charge.TransactionId, cancel.TransactionId);
			Assert.False(declined.Success);
			Assert.Equal("DataErr", declined.ResultCode);
		}

		[Fact]
		public void PaymentServiceChecksTheCardBeforeCharging()
		{
			PaymentService service = new PaymentService();
			Assert.True(service.IsValidCreditCard("4111111111111111"));
			Assert.False(service.IsValidCreditCard("4111111111111112"));
			// The short number is rejected with ArgumentException before any charge is attempted.
			Assert.Throws<ArgumentException>(() => service.ProcessCreditCard("1234", DateTime.Today, "Ada", 1m));

			service.ProcessCreditCard("5500000000000004", DateTime.Today.AddYears(1), "Ada Lovelace", 12.34m);
			// The logged request shows the amount and only the card's last four digits.
			Assert.Contains("Charge 12.34 card ...0004", LastCall("ProcessCreditCard"));
		}

		[Fact]
		public void GiftCardKeepsItsBalanceAtCentral()
		{
			// A unique card number starts each run with a card that has no history at central.
			string card = "6" + Unique();
			Func<GiftCardAction, decimal, GiftCardResponse> run = (action, amount) =>
				GiftCardService.Execute(new GiftCardRequest { CardNumber = card, TerminalId = "T1", Action = action, Amount = amount });

			Assert.True(run(GiftCardAction.Activate, 50m).Success);
			GiftCardResponse debit = run(GiftCardAction.Debit, 20m);
			// Activate 50, then debit 20, leaves 30. The second debit of 40 exceeds 30, so it
			// fails and the balance stays at 30.
			GiftCardResponse over = run(GiftCardAction.Debit, 40m);

			Assert.True(debit.Success);
			Assert.Equal(30m, debit.CardBalance);
			Assert.False(over.Success);
			Assert.Equal(30m, over.CardBalance);
		}

		[Fact]
		public void SubmitBalancesReportsEachBalanceToCentral()
		{
			Customer customer = BusinessRegistry.Factory.CreateEntity<Customer>();
			customer.GarlavexId = new BusinessId(501);
			customer.AccountNumber = new BusinessString("A" + Unique());
			OrderBalance balance = new OrderBalance { ItemId = new BusinessId(9), Value = 4.5m, Action = new BusinessString("Earn") };

			// One Earn balance of 4.5 is sent for central customer 501.
			new DiscountService().SubmitBalances(customer, new BusinessString("T-1"), new List<OrderBalance> { balance });

			string call = LastCall("DiscountTrans");
			Assert.Contains(">501</CustomerID>", call);
			Assert.Contains("<Value>4.5</Value>", call);
			// An empty balance list throws instead of sending an empty transaction.
			Assert.Throws<VSFApplicationException>(() => new DiscountService().SubmitBalances(customer, new BusinessString("T-2"), new List<OrderBalance>()));
		}

		[Fact]
		public void OrderActionsReachCentralAndFailuresThrow()
		{
			SalesOrder order = NewOrder();
			order.GarlavexId = new BusinessId(77);
			order.ShipTrackingNumber = new BusinessString("1Z999");
			OrderService service = new OrderService();

			// The shipped call carries the order's tracking number to central.
			service.MarkOrderAsShipped(order, new BusinessId(3));
			Assert.Contains(">1Z999</TrackingNum>", LastCall("ProcessOrder"));
			// Pickup answers with TransInfo built from the order's central id, 77.
			Assert.Equal("OrderPickup order 77", service.PickupOrder(order.GarlavexId, new BusinessString("at desk")).TransInfo);
			// Cancelling with id 0 fails at central, and the failure surfaces as a
			// VSFApplicationException.
			Assert.Throws<VSFApplicationException>(() => service.MarkOrderAsCancelled(new BusinessId(0)));
		}

		[Fact]
		public void ExportedCustomerGetsCentralIdAndComesBackOnRequest()
		{
			RegisterBroker();
			string last = "Svc" + Unique();
			Customer customer = NewCustomer(last);
			EntitySyncService service = new EntitySyncService();

			// Export sets GarlavexId on the same object; central ids start at 1000.
			service.Export(customer);
			Assert.True(customer.GarlavexId.Value >= 1000);

			int operationId;
			Customer back = (Customer)service.RequestEntity(customer.GarlavexId, "Customer", out operationId);
			Assert.Equal(last, (string)back.LastName);
			// ProcessResults accepts the operation id returned by RequestEntity and rejects an
			// unknown one such as -1.
			Assert.True(service.ProcessResults(operationId, back));
			Assert.False(service.ProcessResults(-1, back));
			service.ExportDeletedEntity(customer);
			// Once the deletion is exported, requesting the same central id throws.
			Assert.Throws<VSFApplicationException>(() => service.RequestEntity(customer.GarlavexId, "Customer", out operationId));
		}

		[Fact]
		public void SubmittedOrderGetsCentralIdsAndIsAPickupOrderOfItsCustomer()
		{
			RegisterBroker();
			Customer customer = NewCustomer("Pickup" + Unique());
			// The customer is exported first so it has a central id the order can refer to.
			new EntitySyncService().Export(customer);
			SalesOrder order = NewOrder("Mug");
			order.Customer = customer;
			// Site 1 as pickup site makes this a pickup order for the customer.
			order.PickupSiteGarlavexId = 1;
			ShipPackage package = BusinessRegistry.Factory.CreateEntity<ShipPackage>();
			package.GlobalId = new BusinessString("P" + Unique());
			order.Packages.Add(package);
			OrderService service = new OrderService();

			// Submitting assigns central ids to both the order and its package, each at least 1000
			// and different from each other.
			service.SubmitOrder("Cashier", order);

			Assert.True(order.GarlavexId.Value >= 1000);
			Assert.True(package.GarlavexId.Value >= 1000);
			Assert.NotEqual(order.GarlavexId.Value, package.GarlavexId.Value);
			CSiteOpOut pickups = service.GetPickupOrders(customer.GarlavexId);
			Assert.Contains("<Id>" + order.GarlavexId.Value + "</Id>", pickups.Payload);
			// Central id 1 belongs to no customer with pickups, so that list holds no SalesOrder
			// element.
			Assert.DoesNotContain("<SalesOrder>", service.GetPickupOrders(new BusinessId(1)).Payload);
			service.PickupOrder(order.GarlavexId, new BusinessString("at desk"));
			// After pickup the order no longer appears in the customer's pickup list.
			Assert.DoesNotContain("<Id>" + order.GarlavexId.Value + "</Id>", service.GetPickupOrders(customer.GarlavexId).Payload);

			int operationId;
			SalesOrder back = (SalesOrder)new EntitySyncService().RequestEntity(order.GarlavexId, "SalesOrder", out operationId);
			// The purchaser's Springfield address comes back as the receiver's address.
			Assert.Equal("Springfield", back.Receiver.Address.City);
			Assert.Equal("Mug", (string)((OrderLine)Assert.Single(back.OrderLines)).Description);
			Assert.Equal(package.GarlavexId, ((ShipPackage)Assert.Single(back.Packages)).GarlavexId);
			// The central customer reference is mapped back to the local customer's Id.
			Assert.Equal(customer.Id, back.CustomerId);
		}

		[Fact]
		public void CustomerLocationsComeBackAsynchronously()
		{
			RegisterBroker();
			Customer customer = NewCustomer("Loc" + Unique());
			EntitySyncService sync = new EntitySyncService();
			sync.Export(customer);
			// Saves the customer again after Export has set its central id on it.
			customer.EntityMapper.Save(customer);
			Location location = BusinessRegistry.Factory.CreateEntity<Location>();
			location.PartyId = customer.Id;
			location.Name = new BusinessString("Ada Lovelace");
			location.Address1 = "1 Harbour Rd";
			location.City = "Portsmouth";
			location.IsPrimary = true;
			sync.Export(location);

			GetLocationCompleteEventArgs done = null;
			var signal = new System.Threading.ManualResetEvent(false);
			LocationService service = new LocationService();
			// The handler stores the args before setting the signal, so they are visible once
			// WaitOne returns.
			service.OnGetLocationsCompleted += (sender, e) => { done = e; signal.Set(); };
			service.GetLocationsAsync(customer.GarlavexId, "cookie");

			// Waits up to 30 seconds. A false here means the completion event never fired.
			Assert.True(signal.WaitOne(30000));
			Assert.Null(done.Error);
			// The user state passed to GetLocationsAsync is handed back unchanged in the event
			// args.
			Assert.Equal("cookie", done.UserState);
			Location back = Assert.Single(done.Locations);
			Assert.Equal(location.GarlavexId, back.GarlavexId);
			Assert.Equal("Portsmouth", back.City);
			// The returned location's party is mapped back to the local customer Id.
			Assert.Equal(customer.Id, back.PartyId);
		}

		[Fact]
		public void AsynchronousExportReportsTheCentralId()
		{
			RegisterBroker();
			Customer customer = NewCustomer("Async" + Unique());
			ExportEntityCompleteArgs done = null;
			var signal = new System.Threading.ManualResetEvent(false);
			EntitySyncService service = new EntitySyncService();
			service.OnExportEntityCompleted += (sender, e) => { done = e; signal.Set(); };

			// A null user state is allowed.
			service.ExportAsync(customer, null);

			Assert.True(signal.WaitOne(30000));
			Assert.Null(done.Error);
			// The event hands back the same instance that was exported, now carrying its central
			// id.
			Assert.Same(customer, done.Entity);
			Assert.True(customer.GarlavexId.Value >= 1000);
		}

		[Fact]
		public void DiscountsAreComputedOnTheCompressedLinesOfTheOrder()
		{
			Product product = BusinessRegistry.Factory.CreateEntity<Product>();
			product.LookupCode = new BusinessString("SV" + Unique());
			product.Name = new BusinessString("Blue Mug");
			product.Price = new Price();
			product.Price.Base = new BusinessMoney(10m);
			product.EntityMapper.Save(product);
			// Both lines share one product's lookup code, so they can be combined into a single
			// item.
			SalesOrder order = NewOrder("Blue Mug", "Blue Mug");
			foreach (OrderLine line in order.OrderLines)
				line.LookupCode = product.LookupCode;

			OrderInfo info;
			System.Collections.ArrayList items;
			new DiscountService().ProcessDiscounts("Cashier", order, out info, out items);

			Assert.NotNull(info);
			// The two lines come back as one item of quantity 2, tied to the saved product.
			OrderLine item = (OrderLine)Assert.Single(items);
			Assert.Equal(2f, (float)item.QuantityOrdered);
			Assert.Equal(product.Id, item.ProductId);
			// Compression works on a copy of the lines; the order keeps both of its lines.
			Assert.Equal(2, order.OrderLines.Count);
		}

		[Fact]
		public void LoyaltyPaymentLowersTheBalanceAndRecordsTheTransaction()
		{
			Customer customer = NewCustomer("Loyal" + Unique());
			customer.LoyaltyBalance = 20m;
			customer.EntityMapper.Save(customer);
			EventContext context = new EventContext();
			context.Dictionary["CustomerId"] = (int)customer.Id;
			context.Dictionary["AmountTendered"] = 25m;
			LoyaltyPaymentService service = new LoyaltyPaymentService();

			// Tendering 25 against a balance of 20 is refused, and the reason is left in the
			// context's UserAlert.
			Assert.False(service.Execute(context));
			Assert.Contains("more than the customer's loyalty balance", Alert(context));
			context.Dictionary["AmountTendered"] = 7.5m;
			// Tendering 7.5 succeeds, leaving 20 - 7.5 = 12.5 as the balance.
			Assert.True(service.Execute(context), Alert(context));

			Assert.Equal(12.5m, BusinessRegistry.Factory.Load<Customer>(customer.Id).LoyaltyBalance);
			// The customer is new, so exactly one discount rule transaction must exist for it.
			Assert.Equal(1, DBEntityMapper.GetMapper<DiscountRuleTransaction>().GetCount("CustomerId", (int)customer.Id));
		}

		[Fact]
		public void WebStoreOrderIsCapturedAtCentral()
		{
			// Order Import Settings: the store's register and cashier (seeded) take each channel's orders;
			// these orders' lines name no stocked item, so no inventory is committed.
			MachineConfig config = MachineConfig.Current;
			// Register, cashier and inventory settings are set alike for the web store and
			// point-of-sale channels and saved before the service runs.
			config.WebStoreRegisterId = config.PosRegisterId = 1;
			config.WebStoreCashierId = config.PosCashierId = 1;
			config.WebStoreDepleteInventory = config.PosDepleteInventory = false;
			config.SaveSettings();
			SalesOrder order = NewOrder("Mug");
			order.SalesChannel = SalesChannel.WebStore;
			order.PaymentStatus = PaymentStatus.OnOrder;
			// A central id is set so the capture request can name order 4242 at central.
			order.GarlavexId = new BusinessId(4242);
			order.EntityMapper.Save(order);
			SalesOrder local = NewOrder("Cup");
			local.PaymentStatus = PaymentStatus.OnOrder;
			local.EntityMapper.Save(local);
			EventContext context = new EventContext();
			context.Dictionary["OrderId"] = (int)order.Id;
			context.Dictionary["AmountTendered"] = 10m;
			WebStorePaymentService service = new WebStorePaymentService();

			Assert.True(service.Execute(context), Alert(context));
			// The alert text is matched exactly, including its two leading spaces.
			Assert.Equal("  CaptureOrder order 4242 total 10.00", Alert(context));
			context.Dictionary["OrderId"] = (int)local.Id;
			// An order without the WebStore sales channel is refused.
			Assert.False(service.Execute(context));
			Assert.Contains("not a Web Store generated order", Alert(context));
		}

		[Fact]
		public void GiftCardTerminalIsTheRegistersDeviceSetting()
		{
			Register register = BusinessRegistry.Factory.CreateEntity<Register>();
			register.Description = new BusinessString("Front");
			register.EntityMapper.Save(register);
			SiteDevice device = BusinessRegistry.Factory.CreateEntity<SiteDevice>();
			// The device is tied to the register through ExternalId. Its GiftCardTID property
			// holds the terminal id.
			device.ExternalId = register.Id;
			DeviceProperty tid = new DeviceProperty();
			tid.Name = new BusinessString("GiftCardTID");
			tid.Value = new BusinessString("TID-" + Unique());
			device.Properties.Add(tid);
			device.EntityMapper.Save(device);

			// Only RegisterId is given. TerminalId is left unset so the service must look it up.
			GiftCardRequest request = new GiftCardRequest { CardNumber = "7" + Unique(), RegisterId = (int)register.Id, Action = GiftCardAction.Activate, Amount = 15m };
			GiftCardResponse response = GiftCardService.Execute(request);

			Assert.True(response.Success, response.Message);
			Assert.Equal(15m, response.CardBalance);
			// Execute writes the register's device terminal id back into the request.
			Assert.Equal((string)tid.Value, request.TerminalId);
			// Register -1 has no device, so Execute throws VSFApplicationException.
			Assert.Throws<VSFApplicationException>(() => GiftCardService.Execute(new GiftCardRequest { CardNumber = "1", RegisterId = -1 }));
		}
	}
}
