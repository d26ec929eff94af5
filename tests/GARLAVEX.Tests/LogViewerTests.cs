/*
 * Checks the log viewer: lines written with Logger.FormatEntry are read back into LogItems with
 * malformed lines skipped, and BuildTree nests TreeNodes by the ViewerOrder sequence it is given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using GARLAVEX.LogViewer;
using GARLAVEX.RetailFramework.Logging;
using Xunit;

namespace GARLAVEX.Tests
{
	public class LogViewerTests
	{
		/// <summary>
		/// Uses a uniquely named temp file; the caller deletes it.
		/// </summary>
		private static string WriteLog(params string[] lines)
		{
			string path = Path.Combine(Path.GetTempPath(), "Log." + Guid.NewGuid().ToString("N") + ".log");
			File.WriteAllLines(path, lines);
			return path;
		}

		[Fact]
		public void ReadsTheLoggersLinesIntoLogItems()
		{
			DateTime time = new DateTime(2024, 3, 5, 14, 7, 9, 123);
			// The first entry has a tab in its context and a backslash and a newline in its
			// message; the middle line isn't in the logger's format.
			string path = WriteLog(
				Logger.FormatEntry(time, LogEventType.Error, LogCategory.Orders | Logger.SERVICE, "Order\tRun", "bad\\path\nline 2"),
				"not a log line",
				Logger.FormatEntry(time, LogEventType.Warning, LogCategory.DB, null, "Slow"));
			try
			{
				List<LogItem> items = GARLAVEX.LogViewer.LogViewer.ReadFile(path);
				// The malformed line yields no item.
				Assert.Equal(2, items.Count);
				// Image holds the event type's integer value.
				Assert.Equal((int)LogEventType.Error, items[0].Image);
				Assert.Equal(time, items[0].Time);
				// Only Orders shows as the category; the SERVICE flag OR-ed into it does not.
				Assert.Equal("Orders", items[0].Category);
				Assert.Equal("Order\tRun", items[0].Context);
				Assert.Equal("bad\\path\nline 2", items[0].Message);
				Assert.Equal((int)LogEventType.Warning, items[1].Image);
				// A null context reads back as an empty string.
				Assert.Equal("", items[1].Context);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void GroupsInTheOrderOptionsSets()
		{
			DateTime time = new DateTime(2024, 3, 5, 9, 0, 0);
			List<LogItem> items = new List<LogItem> {
				new LogItem((int)LogEventType.Warning, time, "DB", "", "a"),
				new LogItem((int)LogEventType.Error, time.AddHours(1), "DB", "", "b"),
				new LogItem((int)LogEventType.Error, time, "Central", "", "c") };

			TreeNode root = new TreeNode();
			GARLAVEX.LogViewer.LogViewer.BuildTree(root.Nodes, items, new ViewerOrder[] { ViewerOrder.Category, ViewerOrder.Type, ViewerOrder.Time });
			// Top-level groups are sorted by name, not by first appearance.
			Assert.Equal(new[] { "Central", "DB" }, new[] { root.Nodes[0].Name, root.Nodes[1].Name });
			TreeNode db = root.Nodes[1];
			// A group's text adds its item count in parentheses.
			Assert.Equal("DB (2)", db.Text);
			Assert.Equal(new[] { "Error", "Warning" }, new[] { db.Nodes[0].Name, db.Nodes[1].Name });
			// Time groups are named to the minute.
			Assert.Equal("2024-03-05 10:00", db.Nodes[0].Nodes[0].Name);

			root = new TreeNode();
			GARLAVEX.LogViewer.LogViewer.BuildTree(root.Nodes, items, new ViewerOrder[] { ViewerOrder.Time, ViewerOrder.Category, ViewerOrder.Type });
			// Two time groups, because two of the items share a time.
			Assert.Equal(2, root.Nodes.Count);
			// A top-level node's Tag holds its group's items as a List<LogItem>.
			Assert.Equal(new[] { "c", "a" }, ((List<LogItem>)root.Nodes[0].Tag).ConvertAll(i => i.Message));
		}
	}
}
