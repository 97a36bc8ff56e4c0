/*
 * Forwards feature-usage reports to a DiamondCsBridge session that starts when the service is
 * constructed and ends when Finish is called, either directly or when the WPF application exits.
 */
using System.ComponentModel.Composition;
using System.Windows;

namespace Intel.NORLAVEX
{
    [Export(typeof(Common.Interfaces.IMonitoringService))]
    class DiamondMonitoringService : Common.Interfaces.IMonitoringService
    {
        private diamond_dotnet.DiamondCsBridge _Diamond;

        public DiamondMonitoringService()
        {
            // The monitoring session runs from the service's creation until the application exits.
            _Diamond = new diamond_dotnet.DiamondCsBridge();
            Application.Current.Exit += OnAppExit;
        }

        public void ReportFeature(string feature)
        {
            if (_Diamond != null)
            {
                _Diamond.reportFeature(feature);
            }
        }

        public void Finish()
        {
            if (_Diamond != null)
            {
                _Diamond.logEnd(0);
                // Clearing the bridge makes later ReportFeature and Finish calls do nothing, so
                // the session is ended at most once.
                _Diamond = null;

                // Unhooking the exit handler stops Finish from running again at shutdown after an
                // explicit call.
                Application.Current.Exit -= OnAppExit;
            }
        }

        private void OnAppExit(object sender, ExitEventArgs e)
        {
            Finish();
        }
    }
}
