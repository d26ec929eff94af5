/*
 * Runs the HQ connector scenarios in an application domain of their own. Each fact in
 * HqConnectorTests passes the name of one HqDomain method to ConnectorDomain.Run, together with
 * the static domain field by reference. HqDomain's constructor installs the HQ libraries,
 * registers the connector's assembly as the HQ_Connector module and installs the database. The
 * scenarios create entities through BusinessRegistry.Factory, save them through their mappers, and
 * check the results with direct SQL or the connector's queries. EnginePasses and ItemUpload also
 * drive a broker engine pointed at central.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Reflection;
using GARLAVEX.AppConnectors.HQ;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.StoreConnector;
using Xunit;

namespace GARLAVEX.Tests
{
	/// <summary>
	/// The HQ connector against the SQL Server stand-in (bash stubs/start.sh). The framework keeps
	/// the connector, its libraries and its mappers in statics, so the HQ scenarios run in an
	/// application domain of their own, with ConnectorName HQ, a folder of their own and a fresh
	/// store database that ConnectorAdmin.InstallDatabase installs once.
	/// </summary>
	public class HqConnectorTests
	{
		/// <summary>
		/// Static and passed by reference to ConnectorDomain.Run, which can therefore set it once
		/// for every fact in the class.
		/// </summary>
		private static HqDomain domain;

		private static void Run(string scenario)
		{
			ConnectorDomain.Run(ref domain, scenario);
		}

		[Fact] public void InstallsTheDatabaseAndTheFrameworkLoadsTheHqConnector() { Run("Install"); }
		[Fact] public void ProductIsPricedTaxedAndStockedFromTheConfiguredStores() { Run("ProductStores"); }
		[Fact] public void CustomerGetsAccountNumberAndHqIdAndIsFoundByNameAndLink() { Run("Customer"); }
		[Fact] public void CustomerMembershipQueriesAndMarkDeleted() { Run("Memberships"); }
		[Fact] public void CategoriesAreDepartmentsAndDepartmentCategories() { Run("Categories"); }
		[Fact] public void PurchaseOrdersAndLinesAreQueried() { Run("PurchaseOrders"); }
		[Fact] public void TenderSavesButRefusesSyncInserts() { Run("Tender"); }
		[Fact] public void CustomerRuleAssocUpdatesTheExistingPairAndListsBalances() { Run("RuleAssoc"); }
		[Fact] public void EntitySyncQueueReturnsOnlyDueOperations() { Run("SyncQueue"); }
		[Fact] public void OrderStatusMapReadsRecalledTransactions() { Run("OrderStatus"); }
		[Fact] public void EnginePassesFindTheConnectorTablesTheyQuery() { Run("EnginePasses"); }
		[Fact] public void EngineUploadsAnHqItemAtThePriceStoresPrice() { Run("ItemUpload"); }
	}

	/// <summary>The HQ scenarios, run inside a domain of their own.</summary>
	public class HqDomain : ConnectorDomain
	{
		/// <summary>
		/// Steps in order: the libraries are installed, the HQ assembly is registered as a
		/// connector module, and then the database is installed; Install checks the outcome, that
		/// the AppConnector is HQAppConnector and that the Customer mapper is the HQ
		/// CustomerMapper.
		/// </summary>
		public HqDomain() : base("HQ")
		{
			new HQAppConnector().InstallLibraries();
			GlobalRegistry.SolutionManifest.AddModule("HQ_Connector", VSFLayer.Connector, ModuleLocation.Connector, typeof(HQAppConnector).Assembly, null, null);
			new ConnectorAdmin().InstallDatabase();
		}

		/// <summary>
		/// Created only when a scenario first reads Engine.
		/// </summary>
		private BrokerEngine engine;

		/// <summary>The engine on this HQ store, initialized.</summary>
		private BrokerEngine Engine
		{
			get
			{
				if (engine == null)
				{
					// The machine config is pointed at central before the engine is built and
					// initialized, so its passes reach central.
					TestStore.PointAtCentralStandIn(MachineConfig.Current);
					engine = EngineTests.EngineWithShippedProfile();
					engine.Initialize();
				}
				return engine;
			}
		}

		/// <summary>The engine on an HQ store: its passes throw nothing and log no missing table.</summary>
		public void EnginePasses()
		{
			// The condition never holds, so all ten passes run; an exception from any of them
			// fails the scenario.
			EngineTests.RunUntil(Engine, () => false, 10);
			Assert.True(Engine.BrokerId > 0);
			foreach (string log in Directory.GetFiles(MachineConfig.Current.LogPath))
			{
				// "Invalid object name" is SQL Server's error text for a missing table or view, so
				// no log file may contain it.
				Assert.DoesNotContain("Invalid object name", File.ReadAllText(log));
			}
		}

		/// <summary>An item added at HQ reaches central at the price of the price store the replication stores form saved.</summary>
		public void ItemUpload()
		{
			HQConnectorConfig config = HQConnectorConfig.Current;
			// With price store 2, of the two ItemDynamic rows priced 3.5 at store 1 and 4.25 at
			// store 2, the upload must carry 4.25.
			config.PriceStoreId = 2;
			config.SaveSettings();
			int id = Convert.ToInt32(Scalar("insert into Item (ItemLookupCode, Description, Price) values ('TEA-1', 'Green tea', 3.5); select @@IDENTITY"));
			Scalar("insert into ItemDynamic (ItemID, StoreID, Price) values (@p0, 1, 3.5); insert into ItemDynamic (ItemID, StoreID, Price) values (@p0, 2, 4.25)", id);
			int central = 0;
			// Up to 20 passes run until garlavex_Product links the item to a central ID; as int?
			// ?? 0 turns a null or missing value into 0, and the ID is kept in central for the
			// file path.
			Assert.True(EngineTests.RunUntil(Engine, () => (central = Scalar("select GarlavexId from garlavex_Product where RmsId = @p0", id) as int? ?? 0) > 0, 20));
			string uploaded = File.ReadAllText(Path.Combine(Path.Combine(Path.Combine(TestStore.CentralData, "entities"), "ProductItem"), central + ".xml"));
			// The price is written with four decimals: 4.25 appears as 4.2500.
			Assert.Contains("<PriceBase>4.2500</PriceBase>", uploaded);
			Assert.Contains("<Description>Green tea</Description>", uploaded);
		}

		public void Install()
		{
			Assert.IsType<HQAppConnector>(GlobalRegistry.AppConnector);
			Assert.IsType<CustomerMapper>(DBEntityMapper.GetMapper<Customer>());
			// After install, the common database version is 1.0 and garlavex_VSFStatus holds
			// exactly one row.
			Assert.Equal("1.0", VSFStatus.GetCurrent().CommonDBVersion);
			Assert.Equal(1, Convert.ToInt32(Scalar("select count(*) from garlavex_VSFStatus")));
			// A second install finds the tables in place and only updates them.
			new ConnectorAdmin().InstallDatabase();
		}

		public void ProductStores()
		{
			Product p = BusinessRegistry.Factory.CreateEntity<Product>();
			p.LookupCode = new BusinessString("HQ-100");
			p.Description = new BusinessString("Blue Mug");
			p.Price = new Price();
			p.Price.Base = new BusinessMoney(9.5m);
			Save(p);
			// Saving gave the product one store row per store.
			Assert.Equal(2, Convert.ToInt32(Scalar("select count(*) from ItemDynamic where ItemID = @p0", (int)p.Id)));
			// Store 2 gets price 7.25, level A 7, tax 3 and quantity 4; store 1 gets tax 5 and
			// quantity 10.
			Scalar("update ItemDynamic set Price = 7.25, PriceA = 7, TaxID = 3, Quantity = 4 where ItemID = @p0 and StoreID = 2", (int)p.Id);
			Scalar("update ItemDynamic set TaxID = 5, Quantity = 10 where ItemID = @p0 and StoreID = 1", (int)p.Id);

			// Price comes from store 2, tax from store 1, and inventory only from store 2.
			HQConnectorConfig config = HQConnectorConfig.Current;
			config.PriceStoreId = 2;
			config.TaxStoreId = 1;
			config.InventoryAllStores = false;
			config.InventoryStoreList.Clear();
			config.InventoryStoreList.Add(2);
			Product loaded = BusinessRegistry.Factory.CreateEntity<Product>();
			Assert.True(loaded.Load(p.Id));
			// Each loaded value comes from its configured store: price 7.25 and level 7 from store
			// 2, tax 5 from store 1, and quantity 4 from store 2 alone rather than 14 from both
			// stores.
			Assert.Equal(7.25m, (decimal)loaded.Price.Base);
			Assert.Equal(7m, (decimal)loaded.Price.Level1);
			Assert.Equal(5, (int)loaded.TaxId);
			Assert.Equal(4.0, loaded.Quantity);
			Assert.Equal("Blue Mug", (string)BusinessRegistry.Factory.LoadByDomainId<Product>("HQ-100").Description);
		}

		public void Customer()
		{
			Customer c = NewCustomer("Ann", "Smithers");
			// Account numbers are seven digits and SystemIds lie above 0x40000000; the second
			// customer gets the next value of each.
			Assert.Matches("^[0-9]{7}$", (string)c.AccountNumber);
			Assert.True(c.GlobalCustomer);
			Assert.True((int)c.SystemId > 0x40000000);
			Customer second = NewCustomer("Bob", "Jones");
			Assert.Equal(int.Parse(c.AccountNumber) + 1, int.Parse(second.AccountNumber));
			Assert.Equal((int)c.SystemId + 1, (int)second.SystemId);

			Customer loaded = BusinessRegistry.Factory.Load<Customer>(c.Id);
			Assert.Equal("Smithers", (string)loaded.LastName);
			Assert.Equal("555-0100", (string)loaded.Phone);
			// Find matches part of a field, so "mither" finds the single customer Smithers.
			DataSet found = c.Query.Find("mither", new string[] { "Id", "LastName" });
			Assert.Equal(1, found.Tables[0].Rows.Count);
			Assert.Equal(1, c.Query.Find("555-0100", new string[] { "Id" }, 1, 1).Tables[0].Rows.Count);

			// No link exists until garlavex_Customer.GarlavexId is set to 77 directly; after that,
			// both lookups resolve, one in each direction.
			Assert.Null(c.Query.CustomerLinkIdForGarlavexId(new BusinessId(77)));
			Scalar("update garlavex_Customer set GarlavexId = 77 where RmsId = @p0", (int)c.Id);
			Assert.Equal((int)c.Id, (int)c.Query.CustomerLinkIdForGarlavexId(new BusinessId(77)));
			Assert.Equal(77, (int)c.Query.CustomerGarlavexIdForLinkId(c.Id));
		}

		public void Memberships()
		{
			Customer c = NewCustomer("Cy", "Member");
			// Not a club member before any membership is saved.
			Assert.False(c.Query.IsCustomerClubMember(c.Id));
			int club = Convert.ToInt32(Scalar("insert into garlavex_Club (Name) values ('Wine Club'); select @@identity"));
			int group = Convert.ToInt32(Scalar("insert into garlavex_Group (Name) values ('Newsletter'); select @@identity"));
			ClubMembership cm = BusinessRegistry.Factory.CreateEntity<ClubMembership>();
			cm.PartyId = c.Id;
			cm.ClubId = new BusinessId(club);
			Save(cm);
			GroupMembership gm = BusinessRegistry.Factory.CreateEntity<GroupMembership>();
			gm.PartyId = c.Id;
			gm.GroupId = new BusinessId(group);
			Save(gm);
			Assert.True(c.Query.IsCustomerClubMember(c.Id));
			Assert.Equal(new string[] { "Wine Club" }, c.Query.QueryActiveClubs(c.Id));
			Assert.Equal(new string[] { "Newsletter" }, c.Query.QueryGroupMemberships(c.Id));

			gm.EntityMapper.MarkDeleted(gm);
			// MarkDeleted records the group membership in garlavex_DeletedEntity, keyed by the
			// member's GlobalId and carrying the group's Id.
			Assert.Equal(group, Convert.ToInt32(Scalar("select GroupId from garlavex_DeletedEntity where MemberGlobalId = @p0", (string)c.GlobalId)));
		}

		public void Categories()
		{
			Category top = BusinessRegistry.Factory.CreateEntity<Category>();
			top.Code = new BusinessString("KIT");
			top.Name = new BusinessString("Kitchen");
			Save(top);
			// A top-level category is saved as an HQ Department with the same name.
			Assert.Equal("Kitchen", (string)Scalar("select Name from Department where ID = @p0", (int)top.DepartmentId));

			Category child = BusinessRegistry.Factory.CreateEntity<Category>();
			// The child, with a parent and a {cat} code, gets a DeptCategoryId and is also found
			// as a DepartmentCategory by that code.
			child.Code = new BusinessString("{cat}CUPS");
			child.Name = new BusinessString("Cups");
			child.Parent = top;
			child.ParentId = (int)top.Id;
			Save(child);
			Category loaded = BusinessRegistry.Factory.Load<Category>(child.Id);
			Assert.Equal("{cat}CUPS", (string)loaded.Code);
			Assert.Equal("Cups", (string)loaded.Name);
			Assert.Equal("Kitchen", (string)BusinessRegistry.Factory.Load<Category>(top.Id).Name);
			DepartmentCategory dc = BusinessRegistry.Factory.LoadByDomainId<DepartmentCategory>("{cat}CUPS");
			Assert.Equal((int)child.DeptCategoryId, (int)dc.Id);

			Scalar("insert into Item (ItemLookupCode, DepartmentID, CategoryID) values ('HQ-200', @p0, @p1)", (int)top.DepartmentId, (int)child.DeptCategoryId);
			((CategoryMapper)top.EntityMapper).ChangeProductDepartmentCategory(child.DeptCategoryId, new BusinessId(40), new BusinessId(41));
			// The item, in the top department and the child's category, ends with CategoryID 41,
			// the call's third argument.
			Assert.Equal(41, Convert.ToInt32(Scalar("select CategoryID from Item where ItemLookupCode = 'HQ-200'")));
			((CategoryMapper)top.EntityMapper).ChangeProductDepartment(new BusinessId(40), new BusinessId(41), new BusinessId(42));
			// Likewise the DepartmentID becomes 42, the third argument of the department change.
			Assert.Equal(42, Convert.ToInt32(Scalar("select DepartmentID from Item where ItemLookupCode = 'HQ-200'")));
		}

		public void PurchaseOrders()
		{
			// The item is placed in department 6 and category 7; the 6 is read back at the end.
			int item = Convert.ToInt32(Scalar("insert into Item (ItemLookupCode, DepartmentID, CategoryID) values ('HQ-300', 6, 7); select @@identity"));
			PurchaseOrder po = BusinessRegistry.Factory.CreateEntity<PurchaseOrder>();
			po.PONumber = new BusinessString("PO-1");
			Save(po);
			PurchaseOrderLine line = BusinessRegistry.Factory.CreateEntity<PurchaseOrderLine>();
			line.PurchaseOrderId = po.Id;
			line.ItemId = new BusinessId(item);
			line.Price = new BusinessMoney(2.5m);
			line.ReceivedToDate = 4;
			Save(line);

			// A purchase order with a line counts as open, and none count as closed.
			Assert.Equal(1, po.Query.QueryOpenPurchaseOrders(new string[] { "Id", "PONumber" }).Tables[0].Rows.Count);
			Assert.Equal(0, po.Query.QueryClosedPurchaseOrders(new string[] { "Id" }, "PONumber").Tables[0].Rows.Count);
			Assert.Single(line.Query.QueryLinesForPurchaseOrderId(po.Id));
			Entity byItem = line.Query.QueryPurchaseOrderLineFromItemId(po.Id, new BusinessId(item));
			Assert.NotNull(byItem);
			Assert.Equal((int)line.Id, (int)byItem.Id);
			Entity byCode = line.Query.QueryPurchaseOrderLineFromLookupCode(po.Id, new BusinessString("HQ-300"));
			Assert.NotNull(byCode);
			Assert.Equal((int)line.Id, (int)byCode.Id);
			DataTable data = po.Query.QueryPurchaseOrderData(null, po.Id, 1).Tables[0];
			// The first row shows 10, which equals the line price 2.5 times the 4 received, then
			// 6, the item's DepartmentID.
			Assert.Equal(10m, Convert.ToDecimal(data.Rows[0][0]));
			Assert.Equal(6, Convert.ToInt32(data.Rows[0][1]));
		}

		public void Tender()
		{
			Tender t = BusinessRegistry.Factory.CreateEntity<Tender>();
			t.Code = new BusinessString("CASH");
			t.Name = new BusinessString("Cash");
			Save(t);
			Assert.Equal("Cash", (string)BusinessRegistry.Factory.LoadByDomainId<Tender>("CASH").Name);
			// The mapper saves tenders but does not allow them to be inserted by sync.
			Assert.False(t.EntityMapper.AllowSyncInsert(t));
		}

		public void RuleAssoc()
		{
			int item = Convert.ToInt32(Scalar("insert into Item (ItemLookupCode, Description) values ('HQ-400', 'Tea'); select @@identity"));
			CustomerRuleAssoc first = BusinessRegistry.Factory.CreateEntity<CustomerRuleAssoc>();
			first.CustomerId = new BusinessId(9);
			first.ProductId = new BusinessId(item);
			first.QtyBalance = new BusinessQuantity(2);
			Save(first);
			CustomerRuleAssoc again = BusinessRegistry.Factory.CreateEntity<CustomerRuleAssoc>();
			again.CustomerId = new BusinessId(9);
			again.ProductId = new BusinessId(item);
			again.QtyBalance = new BusinessQuantity(5);
			Save(again);
			// A second save for the same customer 9 and product updates the first row: the Id is
			// the same and the balance becomes 5, not 2.
			Assert.Equal((int)first.Id, (int)again.Id);
			DataTable balances = first.Query.GetActiveBalances(9).Tables[0];
			Assert.Equal(1, balances.Rows.Count);
			Assert.Equal("Tea", balances.Rows[0]["Name"]);
			Assert.Equal(5.0, Convert.ToDouble(balances.Rows[0]["QtyBalance"]));

			CustomerRuleAssoc noProduct = BusinessRegistry.Factory.CreateEntity<CustomerRuleAssoc>();
			noProduct.CustomerId = new BusinessId(9);
			noProduct.GarlavexId = new BusinessId(1);
			// An association without a ProductId is refused with ArgumentException.
			Assert.Throws<ArgumentException>(() => noProduct.EntityMapper.Save(noProduct));
		}

		public void SyncQueue()
		{
			// One operation is due yesterday and one tomorrow; GetReadyOps must return only the
			// first.
			foreach (int days in new int[] { -1, 1 })
			{
				EntitySyncQueue op = BusinessRegistry.Factory.CreateEntity<EntitySyncQueue>();
				op.Name = new BusinessString("Customer");
				op.NextAttempt = (BusinessDateTime)DateTime.Now.AddDays(days);
				Save(op);
			}
			Assert.Single(BusinessRegistry.Factory.CreateEntity<EntitySyncQueue>().Query.GetReadyOps());
		}

		public void OrderStatus()
		{
			AppConnectors.HQ.MapperComponent component = new AppConnectors.HQ.MapperComponent();
			component.IsLoad = true;
			// A Transaction row with RecallType 4 and RecallID 31 makes order 31 map to Complete
			// while loading; order 32, which has no row, maps to NotPaid; with IsLoad false, the
			// call ends with closed true.
			Scalar("insert into [Transaction] (RecallType, RecallID) values (4, 31)");
			RetailFramework.Entities.OrderStatus status = RetailFramework.Entities.OrderStatus.Closed;
			bool closed = true;
			component.OrderStatusMap(31, 0, PaymentStatus.Open, ref status, ref closed);
			Assert.Equal(RetailFramework.Entities.OrderStatus.Complete, status);
			status = RetailFramework.Entities.OrderStatus.Closed;
			component.OrderStatusMap(32, 0, PaymentStatus.Open, ref status, ref closed);
			Assert.Equal(RetailFramework.Entities.OrderStatus.NotPaid, status);
			component.IsLoad = false;
			component.OrderStatusMap(32, 0, PaymentStatus.Open, ref status, ref closed);
			Assert.True(closed);
		}
	}
}
