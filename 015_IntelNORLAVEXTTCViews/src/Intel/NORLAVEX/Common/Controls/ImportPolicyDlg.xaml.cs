/*
 * Dialog window holding two file paths, one for sensors and one for throttling, which read and
 * write straight through to the Path of the SensorXMLPath and ThrottleXMLPath elements.
 */
using System.Windows;

namespace Intel.NORLAVEX.Common.Controls
{
    public partial class ImportPolicyDlg : Window
    {
        /// <summary>
        /// No field backs this value, so it can only be used after InitializeComponent has created
        /// SensorXMLPath.
        /// </summary>
        public string SensorsXML
        {
            get
            {
                return SensorXMLPath.Path;
            }
            set
            {
                SensorXMLPath.Path = value;
            }
        }
        public string ThrottleXML
        {
            get
            {
                return ThrottleXMLPath.Path;
            }
            set
            {
                ThrottleXMLPath.Path = value;
            }
        }

        public ImportPolicyDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting DialogResult closes a window shown with ShowDialog, and that call then returns
        /// true.
        /// </summary>
        private void OnOK(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
