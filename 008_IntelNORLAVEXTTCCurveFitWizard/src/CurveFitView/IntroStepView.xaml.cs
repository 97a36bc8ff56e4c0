using System.Windows.Controls;

namespace Intel.NORLAVEX.TTC.CurveFitWizard.CurveFitView
{
	/// <summary>
	/// Interaction logic for IntroStepView.xaml
	/// </summary>
	public partial class IntroStepView : UserControl
	{
		/// <summary>
		/// This step has nothing beyond its markup.
		/// </summary>
		public IntroStepView()
		{
			InitializeComponent();
		}
	}
}
