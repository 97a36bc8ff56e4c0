/*
 * Hosts the libraries dialog: the tree is bound to the view model's library tree, and the window
 * is bound to the manager view model itself. OK sets DialogResult to true, which closes a window
 * shown with ShowDialog.
 */
using System.Windows;
using System.Windows.Controls;
using Intel.NORLAVEX.Framework.Library;
using CommonServiceLocator;
using System.ComponentModel.Composition;
using Intel.NORLAVEX.Framework.ViewModel;

namespace Intel.NORLAVEX.Framework.View
{
    /// <summary>
    /// Interaction logic for LibrariesManagerView.xaml
    /// </summary>
    public partial class LibrariesManagerView : Window
    {
        public LibrariesManagerView(LibrariesManagerViewModel ManagerViewModel)
        {
            InitializeComponent();
            LibraryTree.DataContext = ManagerViewModel.LibrariesTreeViewModel;            
            this.DataContext = ManagerViewModel;
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
