/*
 * Dialog for editing an RC circuit view model. OK validates the model and closes the dialog with a
 * true result only if validation throws nothing; otherwise the error message is shown and the
 * dialog stays open.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.TTC.ViewModels.PlatformEditing;
using Intel.NORLAVEX.TTC.Interfaces.RCNetwork;

namespace Intel.NORLAVEX.TTC.Views.PlatformEditing
{
    /// <summary>
    /// Interaction logic for ImportRCCircuitDlg.xaml
    /// </summary>
    public partial class ImportRCCircuitDlg : Window
    {
        public ImportRCCircuitDlg(RCCircuitViewModel model)
        {
            InitializeComponent();
            DataContext = model;
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            var args = new CancelEventArgs();
            OnOKClicked(sender, args);
            if (!args.Cancel)
                DialogResult = true;
        }

        /// <summary>
        /// Any exception from Validate cancels the OK, and its message is shown in an error box.
        /// </summary>
        private void OnOKClicked(object sender, CancelEventArgs event_args)
        {
            RCCircuitViewModel vm = DataContext as RCCircuitViewModel;
            try
            {
                vm.Validate();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                event_args.Cancel = true;
            }
        }
    }
}
