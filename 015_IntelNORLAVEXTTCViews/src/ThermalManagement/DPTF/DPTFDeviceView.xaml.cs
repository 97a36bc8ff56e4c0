/*
 * Device view that takes its view model from DataContext. It copies each non-null DataContext onto
 * a "DataContextBridge" resource element. It also sends a combo box selection to the view model as
 * a source to add, and removes the selected SourcesList entry from a context menu.
 */
namespace Intel.NORLAVEX.TTC.Views.ThermalManagement.DPTF
{
    /// <summary>
    /// Interaction logic for DPTFDeviceView.xaml
    /// </summary>
    public partial class DPTFDeviceView
    {
        /// <summary>
        /// Gets the ViewModel of the view.
        /// </summary>
        protected ViewModels.ThermalManagement.DPTF.DPTFDeviceViewModel ViewModel => DataContext as ViewModels.ThermalManagement.DPTF.DPTFDeviceViewModel;

        /// <summary>
        /// Create a new DPTF device view.
        /// </summary>
        public DPTFDeviceView()
        {
            InitializeComponent();

            // Resources are not in the visual tree and do not inherit DataContext, so it is copied
            // here for bindings declared inside that resource.
            DataContextChanged += delegate
            {
                if (DataContext != null)
                {
                    var dataContextBridge = this.Resources["DataContextBridge"] as System.Windows.FrameworkElement;
                    dataContextBridge.DataContext = DataContext;
                    }
                };
            }

        private void NewSourceSelectedAtComboBox(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var cbox = sender as System.Windows.Controls.ComboBox;
            if (cbox == null)
            {
                return;
            }

            // Detaching the handler during the call keeps any selection change raised while the
            // source is added from re-entering this method.
            cbox.SelectionChanged -= NewSourceSelectedAtComboBox;
            ViewModel.AddSourceToDevice(cbox.SelectedItem as string);
            cbox.SelectionChanged += NewSourceSelectedAtComboBox;
        }

        private void OnRemoveSourceContextMenuHandler(object sender, System.Windows.RoutedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, and in that case the view model is not
            // asked to remove anything.
            if (this.SourcesList.SelectedIndex == -1)
            {
                return;
            }
            ViewModel.RemoveSourceFromDevice(this.SourcesList.SelectedItem);
        }
    }
}
