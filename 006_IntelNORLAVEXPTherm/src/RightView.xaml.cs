using Intel.NORLAVEX.Framework;
using Intel.NORLAVEX.Common.BaseClasses;
using Intel.NORLAVEX.Framework.Events;
using Intel.NORLAVEX.Framework.UtilityClasses;
using Intel.NORLAVEX.Common.RelayCommand;
using System.Windows;
using Intel.NORLAVEX.Common.UserInputs;
using Intel.NORLAVEX.PTherm.Model;
using Intel.NORLAVEX.PTherm.ViewModel;
using Intel.NORLAVEX.Framework.Controls;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System.Windows.Shell;

namespace Intel.NORLAVEX.PTherm {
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
