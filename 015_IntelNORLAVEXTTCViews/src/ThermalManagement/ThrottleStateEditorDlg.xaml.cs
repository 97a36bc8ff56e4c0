/*
 * Dialog window that only loads its XAML content and has no code of its own.
 */
using System.Windows;

namespace Intel.NORLAVEX.TTC.Views.ThermalManagement
{
    public partial class ThrottleStateEditorDlg : Window
    {
        public ThrottleStateEditorDlg()
        {
            InitializeComponent();
        }
    }
}
