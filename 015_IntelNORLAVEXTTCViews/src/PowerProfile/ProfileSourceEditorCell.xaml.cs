using System.Windows;
using System.Windows.Controls;

using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.TTC.Models.Profile;

namespace Intel.NORLAVEX.TTC.Views.PowerProfile
{
    public partial class ProfileSourceEditorCell : UserControl
    {
        /// <summary>
        /// High and low value editors are laid out in XAML only.
        /// </summary>
        public ProfileSourceEditorCell()
        {
            InitializeComponent();
        }
    }
}
