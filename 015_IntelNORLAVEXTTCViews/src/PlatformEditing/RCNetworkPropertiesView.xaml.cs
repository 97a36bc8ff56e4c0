/*
 * User control for RC network properties; its code only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Intel.NORLAVEX.TTC.Views.PlatformEditing
{
    /// <summary>
    /// Interaction logic for RCNetworkPropertiesView.xaml
    /// </summary>
    public partial class RCNetworkPropertiesView : UserControl
    {
        public RCNetworkPropertiesView()
        {
            InitializeComponent();
        }
    }
}
