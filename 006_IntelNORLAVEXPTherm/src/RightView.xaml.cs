using Intel.NORLAVEX.Framework;
using System.Windows;
using Intel.NORLAVEX.PTherm.Model;
using Intel.NORLAVEX.PTherm.ViewModel;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Shell;

namespace Intel.NORLAVEX.PTherm {
	/// <summary>
	/// Legend beside the results plot: the measured and the estimated series under their headings
	/// (PlotViewModel.SeriesLegend), each with its colour and dash.
	/// </summary>
	public partial class RightView : System.Windows.Controls.UserControl {
		public RightView() {
			InitializeComponent();
		}
	}

	namespace ViewModel {
		/// <summary>
		/// One curve on a results chart; IsVisible, Color and IsDashed let series be toggled and
		/// styled apart from their point data.
		/// </summary>
		public class PlotSeries {
			public System.Windows.Media.PointCollection Points { get; set; }
			public bool IsVisible { get; set; }
			public string Title { get; set; }
			public System.Windows.Media.Color Color { get; set; }
			public bool IsDashed { get; set; }
			public Intel.NORLAVEX.Common.PlotUtils.LineSeries Line { get; set; }
		}

		public class PlotSeriesTitle {
			public string Title { get; set; }
			public PlotSeriesTitle(string val) {
				Title = val;
			}
			/// <summary>
			/// Returns the title so a list or combo box bound to these objects shows the text
			/// without a template.
			/// </summary>
			public override string ToString() {
				return Title;
			}
		}
	}
}
