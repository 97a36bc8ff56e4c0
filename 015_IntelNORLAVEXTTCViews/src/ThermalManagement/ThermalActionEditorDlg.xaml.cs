namespace Intel.NORLAVEX.TTC.Views.ThermalManagement
{
    /// <summary>
    /// Interaction logic for ThermalActionEditorDlg.xaml
    /// </summary>
    public partial class ThermalActionEditorDlg
    {
        /// <summary>
        /// All content comes from the XAML. The constructor only loads it.
        /// </summary>
        public ThermalActionEditorDlg()
        {
            InitializeComponent();
        }
    }
}
