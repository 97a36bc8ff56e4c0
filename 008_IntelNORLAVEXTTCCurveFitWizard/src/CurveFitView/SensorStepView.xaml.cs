using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Intel.NORLAVEX.TTC.CurveFitWizard.CurveFitModel;

namespace Intel.NORLAVEX.TTC.CurveFitWizard.CurveFitView
{
    /// <summary>
    /// Interaction logic for SensorStepView.xaml
    /// </summary>
    public partial class SensorStepView : UserControl
    {
        public SensorStepView()
        {
            DataContextChanged += ViewModelChanged;
            InitializeComponent();
        }

        /// <summary>
        /// The selectable list is built from the reconciled trace names, again only when those
        /// names changed, so the tags chosen earlier survive going back and forth.
        /// </summary>
        private void ViewModelChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = e.NewValue as SensorStepViewModel;
            if (viewModel != null &&
                !viewModel.TraceSelectionList.Select(ts => ts.Name).SequenceEqual(viewModel.BusinessObject.TraceNames))
            {
                viewModel.GenerateSelectableTraceList();
            }
        }
    }
}
