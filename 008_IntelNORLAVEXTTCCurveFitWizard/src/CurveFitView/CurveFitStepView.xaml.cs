/*
 * Code-behind of the curve fit step view; unlike the sensor and completed step views, it handles
 * no DataContext change and only loads its markup.
 */
using System.Windows.Controls;

namespace Intel.NORLAVEX.TTC.CurveFitWizard.CurveFitView
{
    /// <summary>
    /// Interaction logic for CurveFitStepView.xaml
    /// </summary>
    public partial class CurveFitStepView : UserControl
    {
        public CurveFitStepView()
        {
            InitializeComponent();
        }
    }
}
