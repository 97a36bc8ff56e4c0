/*
 * Code-behind of the dialog: OK sets DialogResult to true, which closes the window and makes
 * ShowDialog return true.
 */
using System.Windows;

namespace Intel.NORLAVEX.Framework.Library
{
    /// <summary>
    /// Modal dialog over an ExportLibraryViewModel.
    /// </summary>
    public partial class ExportLibraryView : Window
    {
        public ExportLibraryView()
        {
            InitializeComponent();
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
