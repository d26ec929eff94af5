/*
 * Builds import definition XML from small string helpers, writes it with sample delimited files
 * into a fresh folder under TestStore.Folder, runs LocalDataImport on it and checks two results:
 * the entities the import handed to its save function, and where the source files were moved.
 * Every definition names the Record save function, so ImportRecorder.Saved collects each built
 * entity in save order instead of the database. Run clears that list before every import, so
 * checks after a run see only that run's entities. The cases cover column placement by header or
 * position, quoting, function maps calling the helper assemblies, NotFound actions, file routing,
 * the order helper's database lookups and the shipped definition files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Services.Import;
using Xunit;

namespace GARLAVEX.Tests
{
	/// <summary>
	/// Local data import run by LocalDataImport from a definition and files in a folder of their own
	/// (needs the SQL Server stand-in: every row runs in a transaction). Entities are saved through
	/// the definition's SaveFunction Record below, so what the import built can be read back.
	/// </summary>
	public class ImportTests
	{
		/// <summary>
		/// Alias for the recorder's static list; every test reads the same instance, which is why
		/// Run clears it before each import.
		/// </summary>
		static List<Entity> Saved { get { return ImportRecorder.Saved; } }

		/// <summary>
		/// Save function map naming ImportRecorder.Record in this assembly; an entity with
		/// SaveFunction="Record" is passed to it once built.
		/// </summary>
		const string Recorder = "<SaveFunctionMap><SaveFunction Name=\"Record\" AssemblyName=\"GARLAVEX.Tests\" Namespace=\"GARLAVEX.Tests\" Class=\"ImportRecorder\" /></SaveFunctionMap>";

		/// <summary>
		/// Each name is a bare column name or "Name:Type", and the part after the colon becomes the
		/// Type attribute. For example Columns("No:System.Int32", "First") gives
		/// &lt;ColumnMap&gt;&lt;Column Name="No" Type="System.Int32" /&gt;&lt;Column Name="First"
		/// /&gt;&lt;/ColumnMap&gt;.
		/// </summary>
		static string Columns(params string[] names)
		{
			return "<ColumnMap>" + string.Concat(names.Select(n => "<Column Name=\"" + n.Split(':')[0] + "\""
				+ (n.Contains(":") ? " Type=\"" + n.Split(':')[1] + "\"" : "") + " />")) + "</ColumnMap>";
		}

		// args: "ImportProp:Type"
		static string Fn(string name, string method, string type, params string[] args)
		{
			// Only BuildAddressFromParts resolves to the customer import helper; every other
			// method name resolves to the order import helper. Both use class Util, with the
			// assembly name equal to the namespace.
			string ns = method == "BuildAddressFromParts" ? "GARLAVEX.CustomerImportHelper" : "GARLAVEX.OrderImportHelper";
			// An arg is "ImportProp:Type" for a column value or "=Name:Type" for a constant from
			// the ConstantMap; the leading '=' is stripped and switches the attribute to
			// ConstantProp. For example "=Ship:System.String" becomes <Arg ConstantProp="Ship"
			// Type="System.String" />.
			return "<Function Name=\"" + name + "\" Function=\"" + method + "\" Type=\"" + type + "\" AssemblyName=\"" + ns
				+ "\" Namespace=\"" + ns + "\" Class=\"Util\">" + string.Concat(args.Select(a => "<Arg "
				+ (a.StartsWith("=") ? "ConstantProp=\"" + a.Substring(1).Split(':')[0] : "ImportProp=\"" + a.Split(':')[0])
				+ "\" Type=\"" + a.Split(':')[1] + "\" />")) + "</Function>";
		}

		/// <summary>
		/// By default the mask declares a header row and places columns by its names; callers
		/// replace extra to drop UseHeaderRow or set a delimiter. The success and failure folder
		/// names are the same for every mask built here.
		/// </summary>
		static string Mask(string pattern, string list, string extra = "HeaderRowExists=\"true\" UseHeaderRow=\"true\"")
		{
			return "<Mask Pattern=\"" + pattern + "\" FileType=\"Text\" EntityList=\"" + list + "\" " + extra
				+ " MoveSuccess=\"Imported\" MoveFailure=\"Failed\" />";
		}

		// Writes the definition and the files (name, content, ...) to a new folder, runs the import there.
		static string Run(string body, params string[] files)
		{
			// Eight hex characters of a new GUID give each run its own folder, so files moved by
			// one run are never counted by another.
			string dir = Path.Combine(TestStore.Folder, "import-" + Guid.NewGuid().ToString("N").Substring(0, 8));
			Directory.CreateDirectory(dir);
			// files must come in pairs: index i is a file name and i + 1 its content.
			for (int i = 0; i < files.Length; i += 2)
				File.WriteAllText(Path.Combine(dir, files[i]), files[i + 1]);
			string def = Path.Combine(dir, "ImportData.xml");
			// The root element sets ImportDefinition.XmlNamespace as the default namespace, so
			// every element supplied by body falls in that namespace too.
			File.WriteAllText(def, "<ImportDefinition xmlns=\"" + ImportDefinition.XmlNamespace + "\">" + body + "</ImportDefinition>");
			// Cleared before the import so Saved afterwards holds only this run's entities.
			Saved.Clear();
			// Both callbacks discard what they get, so messages, exceptions and the completion
			// flag are ignored; the tests judge a run only by Saved and by the files' final
			// folders.
			new LocalDataImport().Execute(def, (msg, ex) => { }, ok => { });
			return dir;
		}

		static int Count(string dir, string sub)
		{
			// Returns 0 when the subfolder is absent, so a run that moved nothing there can be
			// checked without Directory.GetFiles throwing.
			return Directory.Exists(Path.Combine(dir, sub)) ? Directory.GetFiles(Path.Combine(dir, sub)).Length : 0;
		}

		[Fact]
		public void QuotedFieldsAndHeaderRow_BuildTheCustomerAndItsAddressThrough008()
		{
			// The header lists First before Last while the ColumnMap lists Last first, so only
			// matching by header name puts each value in the right property. The data holds a
			// quoted field containing a comma, doubled quotes, a blank line and a quoted field
			// spanning a line break.
			string dir = Run(Columns("Last", "First", "Street", "Street2", "City", "State", "Zip", "Country") + Recorder
				+ "<FunctionMap>" + Fn("Addr", "BuildAddressFromParts", "GARLAVEX.RetailFramework.Entities.Address",
					"Street:System.String", "Street2:System.String", "City:System.String", "State:System.String", "Zip:System.String", "Country:System.String")
				+ "</FunctionMap><EntityList Name=\"C\"><Entity Name=\"Customer\" SaveFunction=\"Record\"><Lookup NotFound=\"Insert\" /><PropertyMaps>"
				+ "<PropertyMap Property=\"LastName\" ImportProp=\"Last\" /><PropertyMap Property=\"FirstName\" ImportProp=\"First\" />"
				+ "<PropertyMap Property=\"Address\" FunctionProp=\"Addr\" /></PropertyMaps></Entity></EntityList>"
				+ "<Masks>" + Mask("c*.csv", "C") + "</Masks>",
				// the header names the columns in an order of the file's own
				"c1.csv", "First,Last,Street,Street2,City,State,Zip,Country\n"
					+ "Ann,\"O'Neil, Jr.\",\"1 \"\"Main\"\" St\",,Springfield,IL,62701,US\n"
					+ "\n"
					+ "Bob,Smith,,\"Suite 5\",Shelbyville,IL,62565,US\n"
					+ "Cy,\"Two\nLines\",9 Elm,,Ogden,UT,84401,US\n");

			// Four lines follow the header, but the blank one yields no entity.
			Assert.Equal(3, Saved.Count);
			Customer ann = (Customer)Saved[0], bob = (Customer)Saved[1], cy = (Customer)Saved[2];
			Assert.Equal("Ann", (string)ann.FirstName);
			Assert.Equal("O'Neil, Jr.", (string)ann.LastName);
			// Doubled quotes inside a quoted field read back as a single quote character.
			Assert.Equal("1 \"Main\" St", ann.Address.Address1);
			// An empty field reaches the address as an empty string, not null.
			Assert.Equal("", ann.Address.Address2);
			Assert.Equal(new[] { "Springfield", "IL", "62701", "US" }, new[] { ann.Address.City, ann.Address.State, ann.Address.Zip, ann.Address.Country });
			// customer import helper: with no first line the second one moves up
			Assert.Equal("Suite 5", bob.Address.Address1);
			// Once the second street line has moved up, the second line is left null rather than
			// empty.
			Assert.Null(bob.Address.Address2);
			// The bare \n written inside the quoted field comes back as Environment.NewLine.
			Assert.Equal("Two" + Environment.NewLine + "Lines", (string)cy.LastName);
			Assert.Equal("Ogden", cy.Address.City);
			// moved to the success folder under a new name
			Assert.False(File.Exists(Path.Combine(dir, "c1.csv")));
			// The one file in Imported is the renamed c1.csv.
			Assert.Equal(1, Count(dir, "Imported"));
		}

		[Fact]
		public void HeaderRow_IsSkippedWhenNotUsed_AndReadAsDataWhenNotDeclared()
		{
			// One property map: FirstName is taken from the import column Name.
			string entity = "<EntityList Name=\"L\"><Entity Name=\"Customer\" SaveFunction=\"Record\"><Lookup NotFound=\"Insert\" />"
				+ "<PropertyMaps><PropertyMap Property=\"FirstName\" ImportProp=\"Name\" /></PropertyMaps></Entity></EntityList>";
			// Position="1" places Name as the second field, counting from zero, so the Id field at
			// position 0 is not mapped.
			string cols = "<ColumnMap><Column Name=\"Name\" Position=\"1\" /></ColumnMap>";
			string file = "Id\tName\n1\tAnn\n2\tBob\n";
			// HeaderRowExists without UseHeaderRow: the header line is skipped, but columns are
			// still placed by Position.
			Run(cols + Recorder + entity + "<Masks>" + Mask("t*.txt", "L", "Delimiter=\"Tab\" HeaderRowExists=\"true\"") + "</Masks>", "t.txt", file);
			Assert.Equal(new[] { "Ann", "Bob" }, Saved.Select(c => (string)((Customer)c).FirstName));
			// With no header row declared, the header line is read as data, so its "Name" becomes
			// a first name.
			Run(cols + Recorder + entity + "<Masks>" + Mask("t*.txt", "L", "Delimiter=\"Tab\"") + "</Masks>", "t.txt", file);
			Assert.Equal(new[] { "Name", "Ann", "Bob" }, Saved.Select(c => (string)((Customer)c).FirstName));
		}

		[Fact]
		public void OrderAmounts_ComeFrom009()
		{
			const string dec = "System.Decimal";
			// Each data row yields both a SalesOrder and an OrderLine, and the Disc function feeds
			// both. The constant Ship is passed as a literal argument to IsShippingLineItem, which
			// serves as the FilterFunction of the line's DiscountAmount map.
			Run(Columns("No:System.Int32", "First", "Last", "Code", "When", "Price:" + dec, "Full:" + dec, "Qty:" + dec, "Cost:" + dec, "Tax:" + dec)
				+ Recorder + "<ConstantMap><Constant Name=\"Ship\" Value=\"SHIP\" Type=\"System.String\" /></ConstantMap><FunctionMap>"
				+ Fn("Amount", "CalcLineAmount", dec, "Price:" + dec, "Qty:" + dec)
				+ Fn("Disc", "CalcLineDiscount", dec, "Price:" + dec, "Qty:" + dec, "Full:" + dec)
				+ Fn("Cogs", "CalcLineCogs", dec, "Qty:" + dec, "Cost:" + dec)
				+ Fn("Total", "CalcLineAmountPlusTax", dec, "Price:" + dec, "Qty:" + dec, "Tax:" + dec)
				+ Fn("Ref", "BuildTransactionReference", "System.String", "No:System.Int32")
				+ Fn("Name", "GetCustomerName", "System.String", "First:System.String", "Last:System.String")
				+ Fn("Day", "OrderDateFromDateTime", "System.DateTime", "When:System.DateTime")
				+ Fn("IsShip", "IsShippingLineItem", "System.Boolean", "Code:System.String", "=Ship:System.String")
				+ "</FunctionMap><EntityList Name=\"O\">"
				+ "<Entity Name=\"SalesOrder\" SaveFunction=\"Record\"><Lookup NotFound=\"Insert\" /><PropertyMaps>"
				+ "<PropertyMap Property=\"Subtotal\" FunctionProp=\"Amount\" /><PropertyMap Property=\"OrderDiscount\" FunctionProp=\"Disc\" />"
				+ "<PropertyMap Property=\"Total\" FunctionProp=\"Total\" /><PropertyMap Property=\"Comment\" FunctionProp=\"Ref\" />"
				+ "<PropertyMap Property=\"OrderTitle\" FunctionProp=\"Name\" /><PropertyMap Property=\"OrderDate\" FunctionProp=\"Day\" />"
				+ "</PropertyMaps></Entity>"
				+ "<Entity Name=\"OrderLine\" SaveFunction=\"Record\"><Lookup NotFound=\"Insert\" /><PropertyMaps>"
				+ "<PropertyMap Property=\"Cost\" FunctionProp=\"Cogs\" />"
				+ "<PropertyMap Property=\"DiscountAmount\" FunctionProp=\"Disc\" FilterFunction=\"IsShip\" />"
				+ "</PropertyMaps></Entity></EntityList><Masks>" + Mask("o*.csv", "O") + "</Masks>",
				"o.csv", "No,First,Last,Code,When,Price,Full,Qty,Cost,Tax\n"
					+ "7, Ann ,,A1,2024-03-05 14:30:00,8,10,3,5,1.2\n"
					+ "8,Bob,Smith,A2,2024-03-06 09:00:00,12,10,2,4,0\n"
					+ "9,,,ship,2024-03-06 09:00:00,5,10,1,0,0\n");

			SalesOrder[] orders = Saved.OfType<SalesOrder>().ToArray();
			OrderLine[] lines = Saved.OfType<OrderLine>().ToArray();
			// One order per data row, in file order.
			Assert.Equal(3, orders.Length);
			// Subtotal is price times quantity: 8 * 3 = 24, 12 * 2 = 24, 5 * 1 = 5.
			Assert.Equal(new[] { 24m, 24m, 5m }, orders.Select(o => (decimal)o.Subtotal));
			Assert.Equal(new[] { 6m, 0m, 5m }, orders.Select(o => (decimal)o.OrderDiscount));  // (full - price) * qty, 0 when not dearer
			Assert.Equal(new[] { 25.2m, 24m, 5m }, orders.Select(o => (decimal)o.Total));     // price * qty + tax
			// The reference is built from the first row's Int32 No column, 7.
			Assert.Equal("Import Reference 7", (string)orders[0].Comment);
			// First and last are joined by a space. The first row's padded first name with an
			// empty last name gives just the trimmed first name, and a row with neither gives an
			// empty string.
			Assert.Equal(new[] { "Ann", "Bob Smith", "" }, orders.Select(o => (string)o.OrderTitle));
			// Only the day is kept: the first row's 14:30 time of day is dropped.
			Assert.Equal(new DateTime(2024, 3, 5), (DateTime)orders[0].OrderDate);
			Assert.Equal(new[] { 15m, 8m, 0m }, lines.Select(l => (decimal)l.Cost));           // qty * cost
			// the shipping line (any case) skips the discount map
			Assert.Equal(new[] { 6m, 0m }, lines.Take(2).Select(l => (decimal)l.DiscountAmount));
			// Skipped, the map leaves DiscountAmount null rather than writing 0.
			Assert.Null(lines[2].DiscountAmount);
		}

		[Fact]
		public void NotFoundAction_AndFailedRows_DecideWhereTheFileGoes()
		{
			// Four entity lists, one per mask, end a file in different ways: NotFound=None,
			// NotFound=Fail, a save function named for another entity type, and a mask that
			// deletes on success.
			string body = Columns("Name") + Recorder
				+ "<SaveFunctionMap><SaveFunction Name=\"SynchronizeCustomer\" AssemblyName=\"GARLAVEX.DirectorImportHelper\" Namespace=\"GARLAVEX.DirectorImportHelper\" Class=\"SynchronizeEntity\" /></SaveFunctionMap>"
				+ "<EntityList Name=\"None\"><Entity Name=\"Customer\" SaveFunction=\"Record\"><Lookup NotFound=\"None\" /></Entity></EntityList>"
				+ "<EntityList Name=\"Fail\"><Entity Name=\"Customer\" SaveFunction=\"Record\"><Lookup NotFound=\"Fail\" /></Entity></EntityList>"
				// the Director import helper saves only the entity type it is named for
				+ "<EntityList Name=\"Wrong\"><Entity Name=\"OrderLine\" SaveFunction=\"SynchronizeCustomer\"><Lookup NotFound=\"Insert\" /></Entity></EntityList>"
				+ "<Masks>" + Mask("n*.csv", "None") + Mask("f*.csv", "Fail") + Mask("w*.csv", "Wrong")
				+ "<Mask Pattern=\"d*.csv\" FileType=\"Text\" EntityList=\"None\" MoveSuccess=\"Delete\" /></Masks>";
			// d.csv has no header line and its mask declares none, so its one line is read as
			// data.
			string dir = Run(body, "n.csv", "Name\nAnn\n", "f.csv", "Name\nAnn\n", "w.csv", "Name\nAnn\n", "d.csv", "Ann\n");

			// None of the four files produced a saved entity.
			Assert.Empty(Saved);
			// NotFound=None still counts as success, and the file moves to Imported.
			Assert.Single(Directory.GetFiles(Path.Combine(dir, "Imported"), "n.*"));
			// NotFound=Fail sends the file to Failed.
			Assert.Single(Directory.GetFiles(Path.Combine(dir, "Failed"), "f.*"));
			// The save function named for another entity type makes w.csv fail too.
			Assert.Single(Directory.GetFiles(Path.Combine(dir, "Failed"), "w.*"));
			// No .csv is left in the folder: d.csv, under MoveSuccess="Delete", is removed rather
			// than moved.
			Assert.Empty(Directory.GetFiles(dir, "*.csv"));
			// Imported holds only the file from n.csv, so d.csv did not land there.
			Assert.Equal(1, Count(dir, "Imported"));
		}

		[Fact]
		public void OrderHelper_LooksUpTaxTotalsAndItemTypeInTheStoreDatabase()
		{
			Assert.NotNull(TestStore.Folder);
			int item, service;
			// Seeds one tax-totals row and two items in one required transaction; Complete is
			// called so the rows are kept once the scope ends, before the helper queries run.
			using (DataAccess da = new DataAccess(DbTransactionScope.Required))
			{
				da.Execute("INSERT INTO TaxTotals (StoreID, TaxID, BatchNumber, Date) VALUES (@s, 3, 41, @d)",
					DataAccess.CreateParameter("@s", System.Data.SqlDbType.Int, 9001),
					DataAccess.CreateParameter("@d", System.Data.SqlDbType.DateTime, new DateTime(2024, 3, 5)));
				// @@IDENTITY returns each new Item ID. The two items differ only in ItemType, 0
				// and 7, and the asserts below show which of them IsNonInventoryProduct reports.
				item = Convert.ToInt32(da.ExecuteScalar("INSERT INTO Item (ItemLookupCode, ItemType) VALUES ('IMP-1', 0); SELECT @@IDENTITY"));
				service = Convert.ToInt32(da.ExecuteScalar("INSERT INTO Item (ItemLookupCode, ItemType) VALUES ('IMP-2', 7); SELECT @@IDENTITY"));
				da.Complete();
			}
			// Same store, tax and batch at a later time on the same day still finds the row, so
			// the lookup does not need the exact time.
			Assert.NotEqual(0, OrderImportHelper.Util.FindTaxTotalsId(9001, 3, 41, new DateTime(2024, 3, 5, 17, 45, 0)));
			// A different batch number finds nothing and gives 0.
			Assert.Equal(0, OrderImportHelper.Util.FindTaxTotalsId(9001, 3, 42, new DateTime(2024, 3, 5)));
			Assert.False(OrderImportHelper.Util.IsNonInventoryProduct(item));
			Assert.True(OrderImportHelper.Util.IsNonInventoryProduct(service));
			// An ID with no Item row is reported as non-inventory as well.
			Assert.True(OrderImportHelper.Util.IsNonInventoryProduct(-1));
		}

		[Fact]
		public void ShippedDefinitions_ParseAndFindTheFilesDroppedBesideThem()
		{
			// The shipped files are copied to a fresh temp folder, so dropping a file beside them
			// leaves the build output's Config folder untouched.
			string config = Path.Combine(Path.GetTempPath(), "garlavex-def-" + Guid.NewGuid().ToString("N").Substring(0, 8));
			Directory.CreateDirectory(config);
			foreach (string f in new[] { "ImportData.xml", "ExportData.xml" })
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", f), Path.Combine(config, f));
			string def = Path.Combine(config, "ImportData.xml");
			// With only the two definition files present, no import file is found.
			Assert.False(new LocalDataImport().IsImportFileAvailable(def));
			// Dropping orders-1.csv beside the definition is enough for IsImportFileAvailable to
			// report a file.
			File.WriteAllText(Path.Combine(config, "orders-1.csv"), "OrderNumber\n1\n");
			Assert.True(new LocalDataImport().IsImportFileAvailable(def));
			// The shipped export definition parses, and its first export map is for Customer.
			Assert.Equal("Customer", RetailFramework.Services.Export.ExportDefinition.ReadExportDefinition(Path.Combine(config, "ExportData.xml")).ExportMaps[0].EntityType);
		}
	}

	/// <summary>The save function the test definitions name: keeps what the import saved.</summary>
	public static class ImportRecorder
	{
		/// <summary>
		/// Shared by every definition that names Record; Run clears it before each import.
		/// </summary>
		public static readonly List<Entity> Saved = new List<Entity>();

		/// <summary>
		/// Appends in call order, so Saved[i] is the i-th entity saved.
		/// </summary>
		public static void Record(Entity entity) { Saved.Add(entity); }
	}
}
