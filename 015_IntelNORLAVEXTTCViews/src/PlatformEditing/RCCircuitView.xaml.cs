/*
 * User control for an RC circuit; its combo box handler clears any selection made in a DataGrid's
 * new-item row.
 */
using Intel.NORLAVEX.Common.Utilities;
using System.Windows;
using System.Windows.Controls;

namespace Intel.NORLAVEX.TTC.Views.PlatformEditing
{
    /// <summary>
    /// Interaction logic for RCCircuitView.xaml
    /// </summary>
    public partial class RCCircuitView : UserControl
    {
        public RCCircuitView()
        {
            InitializeComponent();
        }

        private void OnComboboxChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox box = sender as ComboBox;
            DataGridRow dgr = WPFUtils.FindAncestor<DataGridRow>(box);
            if (dgr == null) return;
            bool is_new = dgr.IsNewItem;
            if (!is_new) return;

            // The handler is detached while SelectedIndex is reset to -1 so that the reset does
            // not call it again.
            box.SelectionChanged -= OnComboboxChanged;

            box.SelectedIndex = -1;

            box.SelectionChanged += OnComboboxChanged;
        }
    }
}
