/*
 * The viewer's main window: reads the Log.yyyyMMdd.log files the framework's Logger writes (the
 * folder MachineConfig.LogPath, or one the user opens), turns each line into a LogItem and lists
 * them in a tree grouped by the three levels OptionsForm sets; selecting a group lists its entries.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Logging;

[assembly: InternalsVisibleTo("GARLAVEX.Tests")]

namespace GARLAVEX.LogViewer
{
    public partial class LogViewer : Form
    {
        /// <summary>
        /// The three grouping levels, outermost first. The same array is handed to OptionsForm and
        /// this field is never reassigned, so a new order reaches Regroup only through changes to
        /// this array's elements.
        /// </summary>
        private ViewerOrder[] _order = new ViewerOrder[] { ViewerOrder.Type, ViewerOrder.Time, ViewerOrder.Category };
        /// <summary>
        /// Entries from the last load, in file order. Tree nodes hold their own sub-lists of these
        /// same LogItem objects.
        /// </summary>
        private List<LogItem> _items = new List<LogItem>();
        /// <summary>
        /// This is null when no folder is configured or chosen; LoadLogs then reports that instead
        /// of reading anything.
        /// </summary>
        private string _folder;

        public LogViewer()
        {
            InitializeComponent();
            // The event-type images have no resource here: each is a blank placeholder.
            for (LogEventType type = LogEventType.Trace; type <= LogEventType.Error; type++)
                imageList.Images.Add(type.ToString(), new Bitmap(16, 16));
        }

        private void LogViewer_Load(object sender, EventArgs e)
        {
            try
            {
                _folder = MachineConfig.Current.LogPath;
            }
            catch (Exception)
            {
                // No Folder setting yet: the user opens a folder from the File menu.
                _folder = null;
            }
            LoadLogs();
        }

        /// <summary>
        /// Reads one log file; lines that are not five tab-separated fields with a known time and
        /// event type are skipped.
        /// </summary>
        internal static List<LogItem> ReadFile(string path)
        {
            List<LogItem> items = new List<LogItem>();
            // The Logger may be appending to today's file.
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // The five fields are time, type, category, context and message. Tabs inside
                    // the last two are written escaped, since a raw tab would make more than five
                    // fields and the line would be skipped.
                    string[] fields = line.Split('\t');
                    DateTime time;
                    if (fields.Length != 5 || !DateTime.TryParseExact(fields[0], Logger.TimeFormat,
                            CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                        continue;
                    LogEventType type;
                    // TryParse also accepts numeric text such as "42", which would yield an
                    // undefined value; IsDefined rejects it.
                    if (!Enum.TryParse(fields[1], out type) || !Enum.IsDefined(typeof(LogEventType), type))
                        continue;
                    // The event type is kept as an int. Elsewhere it is both cast back to
                    // LogEventType and used as an image index.
                    items.Add(new LogItem((int)type, time, fields[2], Unescape(fields[3]), Unescape(fields[4])));
                }
            }
            return items;
        }

        /// <summary>
        /// Reads every Log.*.log file in the folder, oldest file first.
        /// </summary>
        internal static List<LogItem> ReadFolder(string folder)
        {
            List<LogItem> items = new List<LogItem>();
            string[] files = Directory.GetFiles(folder, "Log.*.log");
            // Directory.GetFiles gives no fixed order. The names carry a yyyyMMdd stamp, so
            // sorting them as text puts the days in order.
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
                items.AddRange(ReadFile(file));
            return items;
        }

        private static string Unescape(string text)
        {
            StringBuilder sb = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                // A backslash followed by n becomes a newline and followed by t becomes a tab;
                // followed by any other character it becomes that character, so a doubled
                // backslash becomes one. A lone backslash at the end is kept as it is.
                if (c == '\\' && i + 1 < text.Length)
                {
                    char next = text[++i];
                    c = next == 'n' ? '\n' : next == 't' ? '\t' : next;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        internal static string GroupName(LogItem item, ViewerOrder order)
        {
            switch (order)
            {
                case ViewerOrder.Type: return ((LogEventType)item.Image).ToString();
                // Entries are bucketed by hour: an entry at 14:37:05 falls in the group for that
                // day ending "14:00".
                case ViewerOrder.Time: return item.Time.ToString("yyyy-MM-dd HH:00");
                default: return item.Category;
            }
        }

        /// <summary>
        /// Fills nodes with one level of groups a ViewerOrder, in name order; each node's Tag is
        /// the list of entries under it, in time order.
        /// </summary>
        internal static void BuildTree(TreeNodeCollection nodes, IEnumerable<LogItem> items, ViewerOrder[] order)
        {
            List<LogItem> sorted = new List<LogItem>(items);
            // Sorting by all three group names first places the entries of each group next to each
            // other. That is what lets the loop below check only the last node at each level.
            sorted.Sort(delegate(LogItem a, LogItem b)
            {
                // The order array must have at least three elements.
                for (int level = 0; level < 3; level++)
                {
                    int result = String.CompareOrdinal(GroupName(a, order[level]), GroupName(b, order[level]));
                    if (result != 0)
                        return result;
                }
                return a.Time.CompareTo(b.Time);
            });

            foreach (LogItem item in sorted)
            {
                TreeNodeCollection level = nodes;
                for (int i = 0; i < 3; i++)
                {
                    string name = GroupName(item, order[i]);
                    // Name holds the bare group name that is matched here; Count later adds the
                    // entry count to Text only.
                    TreeNode node = level.Count > 0 && level[level.Count - 1].Name == name ? level[level.Count - 1] : null;
                    if (node == null)
                    {
                        node = level.Add(name, name);
                        // Each node's list receives every entry beneath it, so a top-level list
                        // holds all entries of its subgroups, in time order.
                        node.Tag = new List<LogItem>();
                        if (order[i] == ViewerOrder.Type)
                            node.ImageIndex = node.SelectedImageIndex = item.Image;
                    }
                    ((List<LogItem>)node.Tag).Add(item);
                    level = node.Nodes;
                }
            }
            // Counts are written only after every entry has been added, because the lists are
            // complete only then.
            foreach (TreeNode node in nodes)
                Count(node);
        }

        private static void Count(TreeNode node)
        {
            node.Text = String.Format("{0} ({1})", node.Name, ((List<LogItem>)node.Tag).Count);
            foreach (TreeNode child in node.Nodes)
                Count(child);
        }

        private void LoadLogs()
        {
            // Clearing first means an empty list is kept if the read below fails.
            _items.Clear();
            string status;
            if (_folder == null)
                status = "No log folder is set; open one from the File menu.";
            else if (!Directory.Exists(_folder))
                status = "The folder " + _folder + " does not exist.";
            else
            {
                try
                {
                    _items = ReadFolder(_folder);
                    status = String.Format("{0} entries in {1}", _items.Count, _folder);
                }
                catch (Exception ex)
                {
                    status = "Unable to read " + _folder + ": " + ex.Message;
                }
            }
            statusLabel.Text = status;
            // Regroup runs in every case, so a missing folder or a failed read leaves an empty
            // tree rather than stale groups.
            Regroup();
        }

        private void Regroup()
        {
            groupTreeView.BeginUpdate();
            groupTreeView.Nodes.Clear();
            BuildTree(groupTreeView.Nodes, _items, _order);
            groupTreeView.EndUpdate();
            // No node is selected after a rebuild, so all loaded entries are shown, in file order.
            ShowItems(_items);
        }

        private void ShowItems(List<LogItem> items)
        {
            entryListView.BeginUpdate();
            entryListView.Items.Clear();
            foreach (LogItem item in items)
            {
                ListViewItem row = new ListViewItem(item.Time.ToString(Logger.TimeFormat), item.Image);
                row.SubItems.Add(((LogEventType)item.Image).ToString());
                row.SubItems.Add(item.Category);
                row.SubItems.Add(item.Context);
                // Newlines are flattened so that each row stays on one line; the tooltip carries
                // the full text.
                row.SubItems.Add(item.Message.Replace('\n', ' '));
                row.ToolTipText = item.Message;
                entryListView.Items.Add(row);
            }
            entryListView.EndUpdate();
        }

        private void groupTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The Tag is the node's list from BuildTree, so selecting a group shows its entries
            // and those of its subgroups.
            ShowItems((List<LogItem>)e.Node.Tag);
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = "Choose a folder of log files";
                // A folder is preselected only if it still exists.
                if (_folder != null && Directory.Exists(_folder))
                    dialog.SelectedPath = _folder;
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                _folder = dialog.SelectedPath;
            }
            // This is reached only after OK; a cancelled dialog returned earlier and kept the old
            // folder.
            LoadLogs();
        }

        private void refreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LoadLogs();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void optionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (OptionsForm options = new OptionsForm())
            {
                options.Order = _order;
                if (options.ShowDialog(this) == DialogResult.OK)
                    Regroup();
            }
        }
    }
}
