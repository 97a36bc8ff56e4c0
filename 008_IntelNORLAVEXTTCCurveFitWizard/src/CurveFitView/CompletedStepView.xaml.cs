using System.Windows;
using System.Windows.Controls;
using Intel.NORLAVEX.TTC.CurveFitWizard.CurveFitModel;

namespace Intel.NORLAVEX.TTC.CurveFitWizard.CurveFitView
{
    /// <summary>
    /// Interaction logic for CompletedStepView.xaml
    /// </summary>
    public partial class CompletedStepView : UserControl
    {
        public CompletedStepView()
        {
            DataContextChanged += ViewModelChanged;
            InitializeComponent();
        }

        /// <summary>
        /// The results are read each time the step is shown, so a new fit run is picked up.
        /// </summary>
        private void ViewModelChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = e.NewValue as CompletedStepViewModel;
            if (viewModel != null)
                viewModel.LoadResults();
        }
    }
}
