using System.Windows.Controls;

namespace Intel.NORLAVEX.PowerBoss.Views
{
    /// <summary>
    /// Interaction logic for GenerateCondition.xaml
    /// </summary>
    public partial class GenerateCondition : UserControl
    {
        public GenerateCondition()
        {
            // Builds the XAML-declared tree, so the preview field stays null before this call.
            InitializeComponent();
        }
    }
}
