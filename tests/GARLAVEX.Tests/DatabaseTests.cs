/*
 * Exercises DataAccess directly, each test on tables of its own created by NewTable and filled
 * through parameterised commands. The first test checks that a Required scope keeps its insert
 * only after Complete, and that an inner Required scope's Complete keeps nothing once the outer
 * scope is disposed without one. The second serializes a TriggerConfiguration into the connector
 * folder, has TriggerLibrary create the trigger twice, and checks that an insert is copied into
 * the log table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml.Serialization;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.DB;
using Xunit;

namespace GARLAVEX.Tests
{
	/// <summary>
	/// The framework's database access against the SQL Server stand-in (bash stubs/start.sh).
	/// </summary>
	public class DatabaseTests
	{
		private static string NewTable(string prefix)
		{
			// The test fails here, before any SQL runs, when TestStore.Folder is null.
			Assert.NotNull(TestStore.Folder);
			// Ticks has eighteen digits for current dates, so Substring(8) keeps the last ten,
			// which change from run to run and give each call a new table name.
			string table = prefix + DateTime.Now.Ticks.ToString().Substring(8);
			using (DataAccess da = new DataAccess())
			{
				// The name is concatenated into the SQL because identifiers cannot be parameters;
				// the identity starts at 1, which the read-back of Id 1 below relies on.
				da.Execute("create table " + table + " (Id int identity(1,1), Note nvarchar(50))");
			}
			return table;
		}

		private static void Insert(DataAccess da, string table, string note)
		{
			da.Execute("insert into " + table + " (Note) values (@note)", DataAccess.CreateParameter("@note", SqlDbType.NVarChar, note));
		}

		[Fact]
		public void ParameterisedInsertIsReadBackAndANestedTransactionRollsBackWhole()
		{
			string table = NewTable("TestNote");
			using (DataAccess da = new DataAccess(DbTransactionScope.Required))
			{
				Insert(da, table, "kept");
				da.Complete();
			}
			// Outer is disposed without Complete, so its insert and the completed inner insert are
			// both undone, and the count below stays at one.
			using (DataAccess outer = new DataAccess(DbTransactionScope.Required))
			{
				Insert(outer, table, "outer");
				using (DataAccess inner = new DataAccess(DbTransactionScope.Required))
				{
					Insert(inner, table, "inner");
					inner.Complete();
				}
			}
			using (DataAccess da = new DataAccess())
			{
				Assert.Equal(1, Convert.ToInt32(da.ExecuteScalar("select count(*) from " + table)));
				Assert.Equal("kept", da.ExecuteScalar("select Note from " + table + " where Id = @id", DataAccess.CreateParameter("@id", SqlDbType.Int, 1)));
			}
		}

		[Fact]
		public void TriggerOfATriggerLibraryIsCreatedAndFires()
		{
			string table = NewTable("TestOrder");
			string log = NewTable("TestOrderLog");
			TriggerDefinition definition = new TriggerDefinition();
			definition.Name = "trg_" + table;
			definition.Table = table;
			definition.Action = TriggerAction.Insert;
			definition.Statement = "insert into " + log + " (Note) select Note from inserted";
			TriggerConfiguration config = new TriggerConfiguration();
			config.Triggers = new TriggerDefinition[] { definition };
			// The XML goes into the connector folder, created here if missing, and TriggerLibrary
			// is then given only the bare file name.
			Directory.CreateDirectory(MachineConfig.Current.ConnectorPath);
			using (StreamWriter writer = new StreamWriter(Path.Combine(MachineConfig.Current.ConnectorPath, "TestTriggers.xml")))
			{
				new XmlSerializer(typeof(TriggerConfiguration)).Serialize(writer, config);
			}

			// What a connector's install runs for its trigger library; an existing trigger is made again.
			Assert.True(new TriggerLibrary("TestTriggers.xml").CreateTriggers());
			// The second call must also succeed with the trigger already in place.
			Assert.True(new TriggerLibrary("TestTriggers.xml").CreateTriggers());
			using (DataAccess da = new DataAccess())
			{
				Insert(da, table, "first order");
				// The trigger copies the Note of each inserted row into the log table, so its
				// single row holds this order's note.
				Assert.Equal("first order", da.ExecuteScalar("select Note from " + log));
			}
		}
	}
}
