/*
 * Dialog around a new ImportRCNetworkViewModel. OK closes it with a true result, after which
 * NetworkModel returns the model held by the nested RC network view model.
 */
using System.Windows;
using pe = Intel.NORLAVEX.TTC.ViewModels.PlatformEditing;

namespace Intel.NORLAVEX.TTC.Views.PlatformEditing
{
    /// <summary>
    /// Interaction logic for ImportRCNetworkModelDlg.xaml
    /// </summary>
    public partial class ImportRCNetworkModelDlg : Window
    {
        public Interfaces.RCNetwork.IRCNetworkModel NetworkModel
        {
            get
            {
                pe.ImportRCNetworkViewModel vm = DataContext as pe.ImportRCNetworkViewModel;
                return vm.RCNetworkViewModel.Model;
            }
        }

        public ImportRCNetworkModelDlg()
        {
            // The data context exists before InitializeComponent so bindings in the XAML find it
            // while loading.
            DataContext = new pe.ImportRCNetworkViewModel();
            InitializeComponent();
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
