/*
 * Code-behind for editing a single throttle device. It relays the sources combo box, the sources
 * list context menu, the remove-state command and the drop-down opening to the
 * ThrottleDeviceEditorViewModel it finds through DataContext. A DataContextBridge resource is kept
 * pointing at the same model so that elements declared as resources can bind to it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Intel.NORLAVEX.TTC.ViewModels.ThermalManagement;

namespace Intel.NORLAVEX.TTC.Views.ThermalManagement
{
    public partial class ThrottleDeviceEditorView : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the value is false unless it is set.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(ThrottleDeviceEditorView));
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }
        /// <summary>
        /// Null when DataContext is not a ThrottleDeviceEditorViewModel.
        /// </summary>
        protected ThrottleDeviceEditorViewModel ViewModel { get { return (DataContext as ThrottleDeviceEditorViewModel); } }

        public ThrottleDeviceEditorView()
        {

            InitializeComponent();
            // Elements held in Resources sit outside the visual tree and do not inherit
            // DataContext. The bridge therefore gets the current model copied to it on every
            // change.
            DataContextChanged +=
                (sender, e) =>
                {
                    if (sender != null)
                    {
                        var resource = Resources["DataContextBridge"] as FrameworkElement;
                        resource.DataContext = DataContext;
                    }
                };
        }

        /// <summary>
        /// The combo box acts as a picker: a selection adds that source to the device, then the
        /// selection is cleared so the same entry can be picked again.
        /// </summary>
        private void NewSourceSelectedAtComboBox(object sender, SelectionChangedEventArgs e)
        {
            var source = sender as ComboBox;
            if (source == null)
            {
                return;
            }
            // Setting SelectedIndex to -1 raises SelectionChanged again with a null item. The
            // handler is detached around that reset so the reset does not call AddSourceToDevice.
            source.SelectionChanged -= NewSourceSelectedAtComboBox;
            ViewModel.AddSourceToDevice(source.SelectedItem as string);
            source.SelectedIndex = -1;
            source.SelectionChanged += NewSourceSelectedAtComboBox;
        }

        #region Source List Handlers
        private void OnRemoveSourceContextMenuHandler(object sender, RoutedEventArgs e)
        {
            // An index of -1 means no source is selected, so the menu item does nothing.
            if (SourcesList.SelectedIndex == -1)
            {
                return;
            }
            ViewModel.RemoveSourceFromDevice(SourcesList.SelectedItem as string);
        }
        #endregion Source List Handlers

        #region Throttle State Handlers
        private void RemoveStateCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Removing a state is always allowed, so the command button is always enabled.
            e.CanExecute = true;
            e.Handled = true;
        }
        private void RemoveStateExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var button = sender as FrameworkElement;
            if (button == null)
            {
                return;
            }
            // The state to remove is taken from the DataContext of the element that raised the
            // command. If either cast fails, the command is ignored.
            var state = button.DataContext as ThrottleStateViewModel;
            if (state == null)
            {
                return;
            }
            ViewModel.RemoveThrottleStateCommand.Execute(state);
        }
        #endregion Throttle State Handlers

        private void OnSourcesDropDownOpened(object sender, System.EventArgs e)
        {
            // Refreshes the model's available sources each time the list opens, so the choices
            // reflect the device's current sources.
            ViewModel.UpdateAvailableSources();
        }
    }
}
