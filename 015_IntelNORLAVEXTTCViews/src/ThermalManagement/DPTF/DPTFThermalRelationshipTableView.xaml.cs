namespace Intel.NORLAVEX.TTC.Views.ThermalManagement.DPTF
{
    /// <summary>
    /// Interaction logic for DPTFThermalRelationshipTableView.xaml
    /// </summary>
    public partial class DPTFThermalRelationshipTableView
    {
        public ViewModels.ThermalManagement.DPTF.DPTFPolicyViewModel ViewModel
        {
            get
            {
                return DataContext as ViewModels.ThermalManagement.DPTF.DPTFPolicyViewModel;
            }
        }

        public DPTFThermalRelationshipTableView()
        {
            InitializeComponent();
        }

        private void ComboboxAddSensor(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var cbox = sender as System.Windows.Controls.ComboBox;
            if (cbox == null)
            {
                return;
            }

            // Detached so that resetting SelectedIndex to -1 below does not run this handler again
            // and call AddSensor with a null item.
            cbox.SelectionChanged -= ComboboxAddSensor;
            // An item that is not a string reaches AddSensor as null.
            ViewModel.AddSensor((sender as System.Windows.Controls.ComboBox).SelectedItem as string);

            // Reset the combo box to clear the Selection and remove the Text
            // that the ComboBox.ItemsPanel.DataTemplate has placed into the
            // editable TextBox component of cbox
            // Note: There is some leaky code (in PropertySheetCell?) that doesn't seem to handle 2-way
            // databinding quite correctly.  The SelectItem does produce a result in the TextBox but doesn't
            // propagate this result to the SelectedIndex property which is 2-way bound.  Thus, we reset the
            // SelectedIndex to -1 here.  See Defect 19020 for more information.
            cbox.SelectedIndex = -1;
            // Reattached only after the reset, so the next real pick is handled.
            cbox.SelectionChanged += ComboboxAddSensor;
        }
    }
}
