/*
 * Lets the user pick three grouping levels through cascading drop-downs, each listing only the
 * values not chosen above it. The caller must set Order to an array of at least three values
 * before showing the form. Only OK writes the choices back into that same array, so Cancel leaves
 * it unchanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GARLAVEX.LogViewer
{
    public partial class OptionsForm : Form
    {
        private ViewerOrder[] _order;

        public OptionsForm()
        {
            InitializeComponent();
        }

        private void OptionsForm_Load(object sender, EventArgs e)
        {
            order1ComboBox.Items.Add(ViewerOrder.Category);
            order1ComboBox.Items.Add(ViewerOrder.Type);
            order1ComboBox.Items.Add(ViewerOrder.Time);

            // Setting the item fires order1's change handler, which fills order2 and, through it,
            // order3.
            order1ComboBox.SelectedItem = _order[0];
        }

        public ViewerOrder[] Order
        {
            get { return _order; }
            set { _order = value; }
        }

        private void order1ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            order2ComboBox.BeginUpdate();

            order2ComboBox.Items.Clear();
            // Covers Type, Time and Category, with Max only bounding the loop; for example, Time
            // chosen above leaves Type and Category here.
            for (ViewerOrder order = ViewerOrder.Type; order < ViewerOrder.Max; order++)
            {
                if ((ViewerOrder)order1ComboBox.SelectedItem != order)
                    order2ComboBox.Items.Add(order);
            }

            // Choosing index 0 fires the handler that refills order3.
            order2ComboBox.SelectedIndex = 0;

            order2ComboBox.EndUpdate();
        }

        private void order2ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            order3ComboBox.BeginUpdate();

            order3ComboBox.Items.Clear();
            for (ViewerOrder order = ViewerOrder.Type; order < ViewerOrder.Max; order++)
            {
                // Two values are excluded, so exactly one remains for the third box.
                if ((ViewerOrder)order1ComboBox.SelectedItem != order &&
                    (ViewerOrder)order2ComboBox.SelectedItem != order)
                    order3ComboBox.Items.Add(order);
            }

            order3ComboBox.SelectedIndex = 0;

            order3ComboBox.EndUpdate();
        }

        private void order3ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Overwrites the caller's array in place rather than creating a new one.
            _order[0] = (ViewerOrder)order1ComboBox.SelectedItem;
            _order[1] = (ViewerOrder)order2ComboBox.SelectedItem;
            _order[2] = (ViewerOrder)order3ComboBox.SelectedItem;
        }
    }
}
