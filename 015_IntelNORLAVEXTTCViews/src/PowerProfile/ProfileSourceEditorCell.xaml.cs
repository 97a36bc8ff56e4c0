/*
 * User control for a profile source editor cell; its code only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

using Intel.NORLAVEX.Common.Utilities;

namespace Intel.NORLAVEX.TTC.Views.PowerProfile
{
    public partial class ProfileSourceEditorCell : UserControl
    {
        public ProfileSourceEditorCell()
        {
            InitializeComponent();
        }
    }
}
