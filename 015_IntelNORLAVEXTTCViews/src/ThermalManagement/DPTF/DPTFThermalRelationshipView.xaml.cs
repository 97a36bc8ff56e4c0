namespace Intel.NORLAVEX.TTC.Views.ThermalManagement.DPTF
{
    /// <summary>
    /// Interaction logic for DPTFThermalRelationshipView.xaml
    /// </summary>
    public partial class DPTFThermalRelationshipView
    {
        public ViewModels.ThermalManagement.DPTF.DPTFThermalRelationshipViewModel ViewModel
        {
            get
            {
                return DataContext as ViewModels.ThermalManagement.DPTF.DPTFThermalRelationshipViewModel;
            }
        }

        public DPTFThermalRelationshipView()
        {
            InitializeComponent();
        }

        private void ComboboxAddDevice(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Detached so that resetting SelectedIndex to -1 below does not run this handler again
            // and call AddDevice with a null item.
            AddDeviceCBox.SelectionChanged -= ComboboxAddDevice;
            ViewModel.AddDevice((sender as System.Windows.Controls.ComboBox).SelectedItem as ViewModels.ThermalManagement.DPTF.DPTFDeviceViewModel);

            // Reset the combo box to clear the Selection and remove the Text
            // that the ComboBox.ItemsPanel.DataTemplate has placed into the
            // editable TextBox component of cbox
            // Note: There is some leaky code (in PropertySheetCell?) that doesn't seem to handle 2-way
            // databinding quite correctly.  The SelectItem does produce a result in the TextBox but doesn't
            // propagate this result to the SelectedIndex property which is 2-way bound.  Thus, we reset the
            // SelectedIndex to -1 here.  See Defect 19020 for more information.
            AddDeviceCBox.SelectedIndex = -1;
            AddDeviceCBox.SelectionChanged += ComboboxAddDevice;
        }

        private void RemoveDeviceCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Every device row can always be removed.
            e.CanExecute = true;
            e.Handled = true;
        }

        private void RemoveDeviceExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The sender is the element that owns the CommandBinding. In the template that is the
            // row's DockPanel, whose DataContext is the device.
            var button = sender as System.Windows.FrameworkElement;
            if (button == null)
            {
                return;
            }

            var device = button.DataContext as ViewModels.ThermalManagement.DPTF.DPTFDeviceViewModel;
            if (device == null)
            {
                return;
            }

            ViewModel.RemoveDevice.Execute(device);
        }

        private void OnDeviceDrop(object sender, System.Windows.RoutedEventArgs e)
        {
            // The reordered collections are pushed into the model first. Then the default view of
            // the nearest ItemsControl above this view is refreshed so it shows the new order.
            ViewModel.UpdateModel();
            var devicesByPriorityControl = Common.Utilities.WPFUtils.FindAncestor<System.Windows.Controls.ItemsControl>(this);
            if (devicesByPriorityControl != null)
            {
                var view = System.Windows.Data.CollectionViewSource.GetDefaultView(devicesByPriorityControl.ItemsSource);
                if (view != null)
                {
                    view.Refresh();
                }
            }
        }

        private void AddDeviceCBox_DropDownOpened(object sender, System.EventArgs e)
        {
            // Available devices are rebuilt each time the list opens, so devices assigned since
            // the last opening drop out.
            ViewModel.UpdateAvailableDevices();
        }

        /// <summary>
        /// Data that is not a device is refused. A drag that starts in any priority group is a move
        /// and is allowed. A drag from elsewhere is refused if the device already sits in a group,
        /// so one device never appears twice.
        /// </summary>
        private void CanDropDataHere(object sender, System.Windows.RoutedEventArgs e)
        {
            var dropArgs = e as Common.Views.DragDrop.DragDropEventArgs;
            // Marked handled on every path, so only this rule decides the drop.
            dropArgs.Handled = true;
            var device = dropArgs.DroppedData as ViewModels.ThermalManagement.DPTF.DPTFDeviceViewModel;
            if (device == null)
            {
                dropArgs.Cancel = true;
                return;
            }

            // The comparison is by reference: it checks whether the drag started in one of this
            // policy's own group collections.
            var activeItemCollection = dropArgs.SourceItemsControl.ItemsSource as System.Collections.ObjectModel.ObservableCollection<ViewModels.ThermalManagement.DPTF.DPTFDeviceViewModel>;
            foreach (var devicesByPriority in ViewModel.DevicesByPriority)
            {
                if (devicesByPriority.Devices == activeItemCollection)
                {
                    dropArgs.Cancel = false;
                    return;
                }
            }
            foreach (var devicesByPriority in ViewModel.DevicesByPriority)
            {
                if (devicesByPriority.Devices.Contains(device))
                {
                    dropArgs.Cancel = true;
                    return;
                }
            }
            dropArgs.Cancel = false;
        }
    }
}
