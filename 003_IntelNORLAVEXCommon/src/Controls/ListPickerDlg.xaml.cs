using System.Collections;
using System.Windows;
using System.Windows.Media;

namespace Intel.NORLAVEX.Common.Controls
{
    /// <summary>
    /// Lets the user pick one of the given items, each shown with its icon, title and description.
    /// ShowDialog returns true once an item is chosen with OK or a double click.
    /// </summary>
    public partial class ListPickerDlg : Window
    {
        /// <summary>
        /// One entry of the list; callers derive from it to carry what the entry stands for.
        /// </summary>
        public class ItemType
        {
            public string Title { get; set; }
            public string Description { get; set; }
            public ImageSource Icon { get; set; }
        }

        public IEnumerable ItemsSource
        {
            get { return ItemsList.ItemsSource; }
            set
            {
                ItemsList.ItemsSource = value;
                ItemsList.SelectedIndex = 0;
            }
        }

        public object SelectedItem
        {
            get { return ItemsList.SelectedItem; }
            set { ItemsList.SelectedItem = value; }
        }

        public ListPickerDlg()
        {
            InitializeComponent();
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            if (SelectedItem != null)
                DialogResult = true;
        }
    }
}
