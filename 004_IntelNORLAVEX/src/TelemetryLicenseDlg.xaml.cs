/*
 * A modal dialog that shows license text and stores the user's telemetry choice on the shared
 * TelemetryClass object before closing with a matching DialogResult.
 */
using Intel.NORLAVEX.Common.TelemetryClass;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Intel.NORLAVEX
{
    /// <summary>
    /// Interaction logic for TelemetryLicenseDlg.xaml
    /// </summary>
    public partial class TelemetryLicenseDlg : Window
    {
        /// <summary>
        /// Private so that callers must go through the constructor that supplies the license text.
        /// </summary>
        private TelemetryLicenseDlg()
        {
            InitializeComponent();
        }

        public TelemetryLicenseDlg(String LicenseText)
            : this()
        {
            this.txtLicense.Text = LicenseText;
        }

        private void OnAccept(object sender, RoutedEventArgs e)
        {
            TelemetryClass.SingleTelemetryObject.IS_AGREEMENT_DISPLAY = TelemetryClass.AGREEMENT_DISPALY.ACCEPTED;
            this.DialogResult = true;
            this.Close();
        }

        private void OnDecline(object sender, RoutedEventArgs e)
        {
            // Declining also turns telemetry off, while accepting only records the agreement and
            // leaves the enable flag unchanged.
            TelemetryClass.SingleTelemetryObject.IS_AGREEMENT_DISPLAY = TelemetryClass.AGREEMENT_DISPALY.REJECTED;
            TelemetryClass.SingleTelemetryObject.IS_TELEMETRY_ENABLE = false;
            this.DialogResult = false;
            this.Close();
        }
    }
}
