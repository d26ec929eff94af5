/*
 * Runs the RMS connector scenarios against a store database. Each fact passes a scenario name,
 * matching an RmsDomain method, to ConnectorDomain.Run along with the static domain field.
 * RmsDomain's constructor registers the connector module, installs its libraries and installs the
 * database, so each scenario starts with an installed connector. Scenarios create entities through
 * BusinessRegistry.Factory, save them with the base Save helper and check results through the
 * mappers and through direct SQL with Scalar, whose statements name their arguments @p0, @p1 in
 * order.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using GARLAVEX.AppConnectors.RMS;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Synchronization;
using Xunit;

namespace GARLAVEX.Tests
{
	/// <summary>
	/// The RMS connector against the SQL Server stand-in (bash stubs/start.sh). The framework keeps
	/// the connector, its libraries and its mappers in statics, so the RMS scenarios run in an
	/// application domain of their own, with ConnectorName RMS, a folder of their own and a fresh
	/// store database that the connector's install path sets up once.
	/// </summary>
	public class RmsConnectorTests
	{
		/// <summary>
		/// Passed by ref, so ConnectorDomain.Run can set it and every scenario shares the value.
		/// </summary>
		private static RmsDomain domain;

		private static void Run(string scenario)
		{
			ConnectorDomain.Run(ref domain, scenario);
		}

		/// <summary>
		/// Each fact only names its scenario; the asserts live in the RmsDomain method of the same
		/// name.
		/// </summary>
		[Fact] public void InstallsLibrariesTablesProceduresAndStatesAndLoadsTheRmsConnector() { Run("Install"); }
		[Fact] public void CustomerSavesLoadsAndIsFoundThroughItsQueries() { Run("Customers"); }
		[Fact] public void CustomerSyncProceduresListChangedCustomers() { Run("CustomerSync"); }
		[Fact] public void ProductSavesLoadsAndIsSearchedByLookupCode() { Run("Products"); }
		[Fact] public void ReasonCodeAndShippingServiceTakeTheRowTimestampOnSync() { Run("RowTimestamps"); }
		[Fact] public void CustomerRuleAssocUpdatesTheExistingPairAndListsBalances() { Run("RuleAssoc"); }
		[Fact] public void EntitySyncQueueReturnsOnlyDueOperations() { Run("SyncQueue"); }
		[Fact] public void PurchaseOrderAndLinesAreFoundByStatusItemAndLookupCode() { Run("PurchaseOrders"); }
		[Fact] public void PhysicalInventoryAndEntriesAreFoundOpenAndByProduct() { Run("PhysicalInventories"); }
		[Fact] public void DiscountRulesListPosRulesAndTheirProducts() { Run("Discounts"); }
		[Fact] public void ProductClassVariantsGoWithTheClassOrTheProduct() { Run("Variants"); }
		[Fact] public void MembershipDeletionRecordsTheMember() { Run("Memberships"); }
		[Fact] public void PaidSalesOrderIsPostedAtTheChannelsRegister() { Run("SalesOrderPosting"); }
	}

	/// <summary>The RMS scenarios, run inside a domain of their own.</summary>
	public class RmsDomain : ConnectorDomain
	{
		public RmsDomain() : base("RMS")
		{
			// ConnectorAdmin.InstallModule without its DatabaseUI: register, copy the libraries, install.
			GlobalRegistry.SolutionManifest.AddModule("RMS_Connector", VSFLayer.Connector, ModuleLocation.Connector, typeof(RMSAppConnector).Assembly, null, null);
			// Libraries go in before the database; the Install scenario checks what the database
			// install created.
			new RMSAppConnector().InstallLibraries();
			new ConnectorAdmin().InstallDatabase();
		}

		/// <summary>
		/// Builds a product with a lookup code, a description derived from it and a base price,
		/// saves it through the base Save and returns what Save returns.
		/// </summary>
		private static Product NewProduct(string code, decimal price)
		{
			Product p = BusinessRegistry.Factory.CreateEntity<Product>();
			p.LookupCode = new BusinessString(code);
			p.Description = new BusinessString("Mug " + code);
			p.Price = new Price();
			p.Price.Base = new BusinessMoney(price);
			return Save(p);
		}

		public void Install()
		{
			// Once installed, the connector and its mappers are the RMS types.
			Assert.IsType<RMSAppConnector>(GlobalRegistry.AppConnector);
			Assert.IsType<CustomerMapper>(DBEntityMapper.GetMapper<Customer>());
			Assert.IsType<ProductMapper>(DBEntityMapper.GetMapper<Product>());
			Assert.True(GlobalRegistry.AppConnector.IsOptionSupported(AppConnectorGuids.OrderImportOptionGuid));
			// An unknown option GUID is not supported.
			Assert.False(GlobalRegistry.AppConnector.IsOptionSupported(Guid.NewGuid()));
			Assert.True(File.Exists(Path.Combine(MachineConfig.Current.ConnectorPath, "RMSEntityMaps.xml")));
			Assert.Equal("1.0", VSFStatus.GetCurrent().CommonDBVersion);
			// The install seeds 50 state rows; the same count after the second install below shows
			// it doesn't add them again.
			Assert.Equal(50, Convert.ToInt32(Scalar("select count(*) from garlavex_StateInfo")));
			// xtype 'P' marks stored procedures in sysobjects.
			Assert.Equal(1, Convert.ToInt32(Scalar("select count(*) from sysobjects where xtype = 'P' and name = @p0", "garlavex_UpdateDataSyncTime")));
			// The admin the admin host loads is the RMS one; a second install only updates the tables.
			ModuleConfiguration module = GlobalRegistry.SolutionManifest.GetModuleConfig("RMS_Connector", VSFLayer.Connector);
			// The admin loaded from the recorded module is the connector's own ConnectorAdmin.
			Assert.IsType<ConnectorAdmin>(SolutionManifest.GetModuleAdminFromAssembly(module));
			new ConnectorAdmin().InstallDatabase();
			Assert.Equal(50, Convert.ToInt32(Scalar("select count(*) from garlavex_StateInfo")));
		}

		public void Customers()
		{
			Customer c = NewCustomer("Ada", "Lovelace");
			Assert.False(BusinessId.IsNull(c.Id));
			Assert.Matches("^00001[0-9]{7}$", c.AccountNumber.Value);   // store 1, then the next number
			// Each saved customer gets exactly one garlavex_Customer link row, keyed by RMSId.
			Assert.Equal(1, Convert.ToInt32(Scalar("select count(*) from garlavex_Customer where RMSId = @p0", (int)c.Id)));

			Customer loaded = BusinessRegistry.Factory.Load<Customer>(c.Id);
			Assert.Equal("Lovelace", loaded.LastName.Value);
			Assert.Equal(c.AccountNumber.Value, loaded.AccountNumber.Value);
			// Saving again after a change updates the same customer, as a fresh Load shows.
			loaded.FirstName = new BusinessString("Augusta");
			Save(loaded);
			Assert.Equal("Augusta", BusinessRegistry.Factory.Load<Customer>(c.Id).FirstName.Value);

			CustomerMapper mapper = (CustomerMapper)c.EntityMapper;
			// Find takes a full name and returns the listed columns; this customer's row is among
			// the results.
			DataSet found = mapper.Find("Augusta Lovelace", new string[] { "Id", "LastName" });
			Assert.Contains(found.Tables[0].Rows.Cast<DataRow>(), r => Convert.ToInt32(r["Id"]) == (int)c.Id);
			// State names and abbreviations convert both ways through the state table; an unknown
			// abbreviation gives null.
			Assert.Equal("TX", mapper.QueryStateInfoAbbreviationFromName("Texas"));
			Assert.Null(mapper.QueryStateInfoNameFromAbbreviation("ZZ"));

			// Sets the link's GarlavexId directly so both ID lookups can be checked; an unlinked
			// ID gives null.
			Scalar("update garlavex_Customer set GarlavexId = 900 where RMSId = @p0", (int)c.Id);
			Assert.Equal((int)c.Id, (int)mapper.CustomerLinkIdForGarlavexId(new BusinessId(900)));
			Assert.Equal(900, (int)mapper.CustomerGarlavexIdForLinkId(c.Id));
			Assert.Null(mapper.CustomerLinkIdForGarlavexId(new BusinessId(901)));

			Assert.False(mapper.IsCustomerClubMember(c.Id));
			Scalar("insert into garlavex_Club (Name) values ('Wine Club')");
			// The membership is inserted for every club, here only the one just added; Status 0 is
			// enough for it to count as active below.
			Scalar("insert into garlavex_ClubMembership (ClubId, PartyId, Status) select Id, @p0, 0 from garlavex_Club", (int)c.Id);
			Assert.True(mapper.IsCustomerClubMember(c.Id));
			Assert.Equal(new string[] { "Wine Club" }, mapper.QueryActiveClubs(c.Id));
		}

		public void CustomerSync()
		{
			Customer c = NewCustomer("Grace", "Hopper");
			DBEntityMapper mapper = c.EntityMapper;
			DateTime central;
			// A new customer leaves a sync pending, so the count is above 0.
			Assert.True(mapper.IsDataSyncNeeded(out central) > 0);
			// Sync calls go in order: BeginDataSync returns how many entities to send,
			// GetNextDataSyncEntity yields one, and EndDataSync records the central time.
			Assert.True(mapper.BeginDataSync(DataSyncType.Full, DateTime.Now) > 0);
			Assert.NotNull(mapper.GetNextDataSyncEntity());
			mapper.EndDataSync("Customer", new DateTime(2026, 1, 2));
			// After EndDataSync nothing is pending, and the stored central time comes back through
			// the out parameter.
			Assert.Equal(0, mapper.IsDataSyncNeeded(out central));
			Assert.Equal(new DateTime(2026, 1, 2), central);
		}

		public void Products()
		{
			Product p = NewProduct("RMS-100", 9.5m);
			Product loaded = BusinessRegistry.Factory.Load<Product>(p.Id);
			Assert.Equal("RMS-100", loaded.LookupCode.Value);
			Assert.Equal(9.5m, (decimal)loaded.Price.Base);
			// Search by lookup code returns this product first.
			Assert.Equal((int)p.Id, (int)((Product)p.EntityMapper.Search("LookupCode", "RMS-100")[0]).Id);
			Assert.Equal(1, Convert.ToInt32(Scalar("select count(*) from garlavex_Product where RMSId = @p0", (int)p.Id)));
		}

		public void RowTimestamps()
		{
			ReasonCode rc = BusinessRegistry.Factory.CreateEntity<ReasonCode>();
			rc.Code = new BusinessString("RET");
			rc.Description = new BusinessString("Returned");
			// Saved through the mapper with true and a full save, unlike the base Save used for
			// the shipping service below, so the link row takes the row version.
			rc.EntityMapper.Save(rc, true, EntitySaveType.Full);
			long rowVersion = 0;   // a timestamp column reads as 8 bytes, most significant first
			foreach (byte b in (byte[])Scalar("select DBTimeStamp from ReasonCode where ID = @p0", (int)rc.Id))
				rowVersion = (rowVersion << 8) | b;
			Assert.Equal(rowVersion, Convert.ToInt64(Scalar("select RowTimestamp from garlavex_ReasonCode where RMSId = @p0", (int)rc.Id)));

			ShippingService ss = BusinessRegistry.Factory.CreateEntity<ShippingService>();
			ss.Code = new BusinessString("UPS");
			ss.Name = new BusinessString("Ground");
			Save(ss);   // not a sync: the timestamp stays unset
			// The column is null, so it is compared with DBNull.Value rather than 0.
			Assert.Equal(DBNull.Value, Scalar("select RowTimestamp from garlavex_ShippingService where RMSId = @p0", (int)ss.Id));
			Assert.Equal("Ground", BusinessRegistry.Factory.Load<ShippingService>(ss.Id).Name.Value);
		}

		public void RuleAssoc()
		{
			Customer c = NewCustomer("Alan", "Turing");
			Product p = NewProduct("RMS-200", 3m);
			CustomerRuleAssoc a = BusinessRegistry.Factory.CreateEntity<CustomerRuleAssoc>();
			a.CustomerId = c.Id;
			a.ProductId = p.Id;
			a.QtyBalance = new BusinessQuantity(2);
			Save(a);
			CustomerRuleAssoc again = BusinessRegistry.Factory.CreateEntity<CustomerRuleAssoc>();
			again.CustomerId = c.Id;
			again.ProductId = p.Id;
			again.QtyBalance = new BusinessQuantity(5);
			// A second association for the same customer and product updates the first row: same
			// Id, new balance.
			Save(again);
			Assert.Equal((int)a.Id, (int)again.Id);
			DataSet balances = ((CustomerRuleAssocMapper)a.EntityMapper).GetActiveBalances(c.Id);
			Assert.Equal(1, balances.Tables[0].Rows.Count);
			Assert.Equal("RMS-200", balances.Tables[0].Rows[0]["LookupCode"]);
			// The balance is the later value, 5, not a sum with the earlier 2.
			Assert.Equal(5.0, Convert.ToDouble(balances.Tables[0].Rows[0]["QtyBalance"]));
			// An association with neither customer nor product set is rejected with
			// ArgumentException.
			Assert.Throws<ArgumentException>(() => Save(BusinessRegistry.Factory.CreateEntity<CustomerRuleAssoc>()));
		}

		public void SyncQueue()
		{
			EntitySyncQueue due = BusinessRegistry.Factory.CreateEntity<EntitySyncQueue>();
			due.Name = new BusinessString("Customer");
			// Due five minutes ago; the second entry is an hour ahead.
			due.NextAttempt = new BusinessDateTime(DateTime.Now.AddMinutes(-5));
			Save(due);
			EntitySyncQueue later = BusinessRegistry.Factory.CreateEntity<EntitySyncQueue>();
			later.Name = new BusinessString("Customer");
			later.NextAttempt = new BusinessDateTime(DateTime.Now.AddHours(1));
			Save(later);
			// The ready list includes the past-due entry and leaves out the future one.
			var ready = due.Query.GetReadyOps();
			Assert.Contains(ready, q => (int)q.Id == (int)due.Id);
			Assert.DoesNotContain(ready, q => (int)q.Id == (int)later.Id);
		}

		public void PurchaseOrders()
		{
			Product p = NewProduct("RMS-300", 4m);
			PurchaseOrder po = BusinessRegistry.Factory.CreateEntity<PurchaseOrder>();
			po.PONumber = new BusinessString("PO-1");
			// A partial order shows among the open orders and none are closed.
			po.POStatus = PurchaseOrder.Status.Partial;
			Save(po);
			PurchaseOrderLine line = BusinessRegistry.Factory.CreateEntity<PurchaseOrderLine>();
			line.PurchaseOrderId = po.Id;
			line.ItemId = p.Id;
			line.Price = new BusinessMoney(4m);
			line.Ordered = 5;
			line.ReceivedToDate = 3;
			Save(line);
			PurchaseOrderMapper mapper = (PurchaseOrderMapper)po.EntityMapper;
			Assert.Contains(mapper.QueryOpenPurchaseOrders(new[] { "Id" }).Tables[0].Rows.Cast<DataRow>(), r => Convert.ToInt32(r["Id"]) == (int)po.Id);
			Assert.Empty(mapper.QueryClosedPurchaseOrders(new[] { "Id" }, "Id").Tables[0].Rows);
			// 12 is the price 4 times the 3 received, not the 5 ordered.
			Assert.Equal(12m, Convert.ToDecimal(mapper.QueryPurchaseOrderData(new[] { "Price" }, po.Id, 0).Tables[0].Rows[0]["Price"]));
			PurchaseOrderLineMapper lines = (PurchaseOrderLineMapper)line.EntityMapper;
			Assert.Single(lines.QueryLinesForPurchaseOrderId(po.Id));
			// A line is found through its product's lookup code within its order; an unknown item
			// ID gives null.
			Assert.Equal((int)line.Id, (int)lines.QueryPurchaseOrderLineFromLookupCode(po.Id, new BusinessString("RMS-300")).Id);
			Assert.Null(lines.QueryPurchaseOrderLineFromItemId(po.Id, new BusinessId(99999)));
		}

		public void PhysicalInventories()
		{
			Product p = NewProduct("RMS-400", 2m);
			PhysicalInventory open = BusinessRegistry.Factory.CreateEntity<PhysicalInventory>();
			open.Reference = new BusinessString("PI-OPEN");
			open.InventoryStatus = PhysicalInventory.Status.Open;
			Save(open);
			PhysicalInventory closed = BusinessRegistry.Factory.CreateEntity<PhysicalInventory>();
			closed.Reference = new BusinessString("PI-DONE");
			closed.InventoryStatus = PhysicalInventory.Status.Closed;
			Save(closed);
			PhysicalInventoryEntry entry = BusinessRegistry.Factory.CreateEntity<PhysicalInventoryEntry>();
			entry.PhysicalInventoryId = open.Id;
			entry.ProductId = p.Id;
			entry.QuantityCounted = 7;
			Save(entry);
			DataSet opened = ((PhysicalInventoryMapper)open.EntityMapper).QueryOpenPhysicalInventories(new[] { "Id" }, 0, 0);
			Assert.Contains(opened.Tables[0].Rows.Cast<DataRow>(), r => Convert.ToInt32(r["Id"]) == (int)open.Id);
			// The closed inventory is left out of the open list.
			Assert.DoesNotContain(opened.Tables[0].Rows.Cast<DataRow>(), r => Convert.ToInt32(r["Id"]) == (int)closed.Id);
			PhysicalInventoryEntryMapper entries = (PhysicalInventoryEntryMapper)entry.EntityMapper;
			Assert.Equal(1, entries.QueryEntryCountForPhysicalInventoryId(open.Id));
			Assert.Equal(7, ((PhysicalInventoryEntry)entries.QueryEntriesForPhysicalInventoryId(open.Id)[0]).QuantityCounted);
			Assert.Equal((int)entry.Id, (int)entries.QueryPhysicalInventoryEntryFromLookupCode(open.Id, new BusinessString("RMS-400")).Id);
			// The same lookup code under another inventory finds no entry.
			Assert.Null(entries.QueryPhysicalInventoryEntryFromLookupCode(closed.Id, new BusinessString("RMS-400")));
		}

		public void Discounts()
		{
			Customer c = NewCustomer("Ida", "Rhodes");
			Product p = NewProduct("RMS-500", 8m);
			DiscountRule rule = BusinessRegistry.Factory.CreateEntity<DiscountRule>();
			rule.Name = new BusinessString("Ten off");
			rule.ChannelFilter = ChannelType.POS;
			rule.Products.Add(new ProductDiscountAssoc(null, p.Id));
			Save(rule);
			DiscountRule web = BusinessRegistry.Factory.CreateEntity<DiscountRule>();
			web.ChannelFilter = ChannelType.WebStore;
			Save(web);
			DiscountRuleMapper mapper = (DiscountRuleMapper)rule.EntityMapper;
			// Only the POS rule comes back, both without and with a customer; the web store rule
			// is left out.
			Assert.Equal(new[] { (int)rule.Id }, mapper.GetDiscounts(true).Cast<DiscountRule>().Select(r => (int)r.Id).ToArray());
			Assert.Equal(new[] { (int)rule.Id }, mapper.GetDiscounts(c.Id, true).Cast<DiscountRule>().Select(r => (int)r.Id).ToArray());
			Assert.Equal("Ten off", BusinessRegistry.Factory.Load<DiscountRule>(rule.Id).Name.Value);
			// The rule's products come back as rows with the requested columns, sorted by
			// LookupCode.
			DataRow product = mapper.GetDiscountRuleProducts(rule.Id, new[] { "Id", "LookupCode", "Name" }, "LookupCode").Tables[0].Rows[0];
			Assert.Equal("RMS-500", product["LookupCode"]);
		}

		public void Variants()
		{
			ProductClass pc = BusinessRegistry.Factory.CreateEntity<ProductClass>();
			pc.LookupCode = new BusinessString("SHIRT");
			// Saved through the mapper with true, so the class's link row gets a timestamp.
			pc.EntityMapper.Save(pc, true, EntitySaveType.Full);
			Assert.NotEqual(DBNull.Value, Scalar("select RowTimeStamp from garlavex_ProductClass where RMSId = @p0", (int)pc.Id));
			Product small = NewProduct("SHIRT-S", 10m), large = NewProduct("SHIRT-L", 10m);
			foreach (Product p in new[] { small, large })
			{
				ProductVariant v = BusinessRegistry.Factory.CreateEntity<ProductVariant>();
				// Each variant links the class to a product through their IDs as ints.
				v.ProductClassRemoteId = (int)pc.Id;
				v.ProductRemoteId = (int)p.Id;
				v.EntityMapper.Save(v, true, EntitySaveType.Full);
			}
			// Both variant link rows got a timestamp when saved.
			Assert.Equal(2, Convert.ToInt32(Scalar("select count(*) from garlavex_ProductVariant where RowTimeStamp is not null")));
			small.EntityMapper.DeleteEntity(small, false);   // a product goes with its variant
			// One of the two variant rows is left, for the other product.
			Assert.Equal(1, Convert.ToInt32(Scalar("select count(*) from ItemClassComponent where ItemClassID = @p0", (int)pc.Id)));
			Assert.Null(BusinessRegistry.Factory.Load<Product>(small.Id));
			pc.EntityMapper.DeleteEntity(pc, false);   // a class goes with all its variants
			Assert.Equal(0, Convert.ToInt32(Scalar("select count(*) from ItemClassComponent where ItemClassID = @p0", (int)pc.Id)));
			// Deleting the class leaves the remaining product in place.
			Assert.NotNull(BusinessRegistry.Factory.Load<Product>(large.Id));
		}

		public void Memberships()
		{
			Customer c = NewCustomer("Hedy", "Lamarr");
			ClubMembership m = BusinessRegistry.Factory.CreateEntity<ClubMembership>();
			m.PartyId = c.Id;
			m.ClubId = new BusinessId(7);
			Save(m);
			Assert.Equal(7, (int)((ClubMembership)m.EntityMapper.Search("PartyId", (int)c.Id)[0]).ClubId);
			// After this delete, garlavex_DeletedEntity holds a row with the club ID as GroupId
			// and the customer's GlobalId.
			m.EntityMapper.DeleteEntity(m, true);
			Assert.Null(BusinessRegistry.Factory.Load<ClubMembership>(m.Id));
			Assert.Equal(c.GlobalId.Value, Scalar("select MemberGlobalId from garlavex_DeletedEntity where GroupId = 7"));
		}

		public void SalesOrderPosting()
		{
			// Seeds a register, cashier and tender, then assigns them, with inventory depletion
			// on, to the WebStore channel.
			int register = Convert.ToInt32(Scalar("insert into Register (CurrentBatchNumber) values (0); select @@IDENTITY"));
			int cashier = Convert.ToInt32(Scalar("insert into Cashier (Number) values ('9'); select @@IDENTITY"));
			int tender = Convert.ToInt32(Scalar("insert into Tender (Description, Code) values ('Visa', 'VI'); select @@IDENTITY"));
			MachineConfig.Current.RegisterId[(int)SalesChannel.WebStore] = register;
			MachineConfig.Current.CashierId[(int)SalesChannel.WebStore] = cashier;
			MachineConfig.Current.DepleteInventory[(int)SalesChannel.WebStore] = true;
			Customer c = NewCustomer("Mary", "Somerville");
			Product p = NewProduct("RMS-600", 5m);
			// Stock 10 at cost 3: selling 2 should leave 8 and a cost of goods of 2 * 3 = 6.
			Scalar("update Item set Quantity = 10, Cost = 3 where ID = @p0", (int)p.Id);

			// The order as central hands it out: its line, at Price 5 less a Discount of 1, sells at 4; tax is 1.
			SalesOrderDTO dto = new SalesOrderDTO(DTOPurpose.Payload);
			dto.BeginDeserialization(new StringReader("<SalesOrders><SalesOrder><Channel>WebStore</Channel><PaymentStatus>PaidInFull</PaymentStatus>"
				+ "<Price>8</Price><Tax>1</Tax><Total>9</Total><Items><Item><LookupCodeVal>RMS-600</LookupCodeVal><Quantity>2</Quantity>"
				+ "<Price>5</Price><Discount>1</Discount></Item></Items></SalesOrder></SalesOrders>"), TimeSpan.Zero);
			// One SalesOrder comes out of the DTO; the customer and a captured tender of 9 are set
			// before saving.
			SalesOrder order = (SalesOrder)dto.DeserializeNextObject();
			order.CustomerId = c.Id;
			TenderEntry payment = BusinessRegistry.Factory.CreateEntity<TenderEntry>();
			payment.TenderId = new BusinessId(tender);
			payment.AmountIn = new BusinessMoney(9m);
			payment.Captured = true;
			order.TenderEntries.Add(payment);
			Save(order);

			// The posted transaction is found from the order's Id.
			SalesTransaction trx = BusinessRegistry.Factory.CreateEntity<SalesTransaction>().Query.GetSalesOrderTransactionFromOrderId(order.Id);
			Assert.Equal(cashier, (int)trx.CashierId);
			Assert.Equal((int)c.Id, (int)trx.CustomerId);
			Assert.Equal(9m, (decimal)trx.SalesTotal);
			// The transaction lands in the register's current batch, and that batch belongs to the
			// register.
			Assert.Equal(Convert.ToInt32(Scalar("select CurrentBatchNumber from Register where ID = @p0", register)), (int)trx.BatchId);
			Assert.Equal(register, Convert.ToInt32(Scalar("select RegisterID from Batch where BatchNumber = @p0", (int)trx.BatchId)));
			Assert.Equal(2.0, Convert.ToDouble(Scalar("select Quantity from TransactionEntry where TransactionNumber = @p0 and ItemID = @p1", (int)trx.Id, (int)p.Id)));
			// The net price, not the list price, is stored in TransactionEntry and in OrderEntry
			// alike.
			Assert.Equal(4m, Convert.ToDecimal(Scalar("select Price from TransactionEntry where TransactionNumber = @p0", (int)trx.Id)));
			Assert.Equal(4m, Convert.ToDecimal(Scalar("select Price from OrderEntry where OrderID = @p0", (int)order.Id)));
			Assert.Equal(9m, Convert.ToDecimal(Scalar("select Amount from TenderEntry where TransactionNumber = @p0 and TenderID = @p1", (int)trx.Id, tender)));
			// One journal row references the transaction and the channel's cashier.
			Assert.Equal(1, Convert.ToInt32(Scalar("select count(*) from Journal where ReferenceID = @p0 and CashierID = @p1", (int)trx.Id, cashier)));
			Assert.Equal(8.0, BusinessRegistry.Factory.Load<Product>(p.Id).Quantity);   // inventory depleted
			// The sale counts as one visit for the customer.
			Assert.Equal(1, BusinessRegistry.Factory.Load<Customer>(c.Id).TotalVisits);
			SalesOrder loaded = BusinessRegistry.Factory.Load<SalesOrder>(order.Id);
			Assert.True(loaded.Closed);
			// The reloaded order is closed, with its single line fully received.
			Assert.Equal(2.0, (double)((OrderLine)Assert.Single(loaded.OrderLines)).QuantityReceived);

			// Deleted by a mapper that saved nothing before, as after a restart, the sale leaves the batch of its transaction.
			Assert.Equal(6m, Convert.ToDecimal(Scalar("select CostOfGoods from Batch where BatchNumber = @p0", (int)trx.BatchId)));
			// After this delete, the batch's cost of goods, tendered total, tender shift and tax
			// totals all read 0, and stock is back to 10.
			new SalesOrderMapper().DeleteEntity(loaded, false);
			Assert.Equal(0m, Convert.ToDecimal(Scalar("select CostOfGoods from Batch where BatchNumber = @p0", (int)trx.BatchId)));
			Assert.Equal(10.0, BusinessRegistry.Factory.Load<Product>(p.Id).Quantity);   // inventory given back
			Assert.Equal(0m, Convert.ToDecimal(Scalar("select TotalTendered from Batch where BatchNumber = @p0", (int)trx.BatchId)));
			Assert.Equal(0m, Convert.ToDecimal(Scalar("select Shift from TenderTotals where BatchNumber = @p0 and TenderID = @p1", (int)trx.BatchId, tender)));
			Assert.Equal(0m, Convert.ToDecimal(Scalar("select sum(Tax) from TaxTotals where BatchNumber = @p0", (int)trx.BatchId)));

			// Saved again, an order keeps the one shipping line it holds.
			NewProduct("EVTSHIPSERVICE", 0m);
			dto = new SalesOrderDTO(DTOPurpose.Payload);
			dto.BeginDeserialization(new StringReader("<SalesOrders><SalesOrder><Channel>WebStore</Channel><PaymentStatus>OnOrder</PaymentStatus>"
				+ "<Items><Item><LookupCodeVal>RMS-600</LookupCodeVal><Quantity>1</Quantity><Price>5</Price></Item></Items></SalesOrder></SalesOrders>"), TimeSpan.Zero);
			SalesOrder open = (SalesOrder)dto.DeserializeNextObject();
			ShipPackage package = BusinessRegistry.Factory.CreateEntity<ShipPackage>();
			package.ShippingCharge = new BusinessMoney(3m);
			open.Packages.Add(package);
			Save(open);
			// Saving twice leaves two lines, the product line and one shipping line, not a second
			// shipping line.
			Save(open);
			Assert.Equal(2, open.OrderLines.Count);
		}
	}
}
