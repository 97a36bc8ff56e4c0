/*
 * A WPF dialog lets the user pick an XML characterization file and confirm. Browse hands the
 * chosen path to the ThermalProjectSelector in its DataContext, and OK closes the dialog with a
 * true result.
 */
using Microsoft.Win32;
using System.Windows;

namespace Intel.NORLAVEX.TTC.Views
{

    public partial class ThermalProjectSelectorView : Window
    {
        public ThermalProjectSelectorView()
        {
            InitializeComponent();

            Loaded += OnLoaded;
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Actual sizes exist only after layout, so the initial size becomes the minimum here
            // rather than in the constructor.
            MinHeight = ActualHeight;
            MinWidth = ActualWidth;
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog.
            DialogResult = true;
        }

        private void OnBrowse(object sender, RoutedEventArgs args) 
        {
            var dialog = new OpenFileDialog()
            {
                Title = "Select Platform Characterization File",
                Filter = "Characterization Files|*.xml"
            };

            // A cancelled dialog returns false, so the selection is left unchanged.
            if (dialog.ShowDialog() != true)
                return;

            (DataContext as ThermalProjectSelector).SetSelectedFile(dialog.FileName);
        }
    }
}
