namespace Intel.NORLAVEX.TTC.Views.ThermalManagement
{
    /// <summary>
    /// Interaction logic for ThermalActionEditorView.xaml
    /// </summary>
    public partial class ThermalActionEditorView
    {
        /// <summary>
        /// All content comes from the XAML. The constructor only loads it.
        /// </summary>
        public ThermalActionEditorView()
        {
            InitializeComponent();
        }
    }
}
