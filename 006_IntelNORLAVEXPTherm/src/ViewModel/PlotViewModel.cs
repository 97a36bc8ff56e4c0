/*
 * A view model for a temperature-over-time plot. SetResults lists the .csv files of the results'
 * input directory in alphanumeric order. Assigning SelectedFile reads that file, limited to the
 * time, ambient and hotspot columns and the model sensors that the results name. Each measured
 * column becomes a solid series plotted against time, and each model that yields an estimate adds
 * a dashed series. Colours come from a fixed palette, cycled by an index that restarts for each
 * file. The constructor calls SetResults first, so the stored results exist before any file is
 * selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.IO;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.Common.PlotUtils;
using Intel.NORLAVEX.Common.Utilities.Binding;
using Intel.NORLAVEX.PTherm.Model;
using System.Windows.Media;

using Utils = Intel.NORLAVEX.Common.Utilities.Utilities;

namespace Intel.NORLAVEX.PTherm.ViewModel {
    class PlotViewModel : INotifyPropertyChanged {
		private string _Title;
		public string Title {
			get { return _Title; }
			set {
				_Title = value;
				OnPropertyChanged("Title");
			}
		}

		private string _SelectedFile;
		public string SelectedFile {
			get { return _SelectedFile; }
			set {
				_SelectedFile = value;
				OnPropertyChanged("SelectedFile");
				// Setting this property loads the file and rebuilds every series. A null or empty
				// value only clears the title.
				SetCurrentFile(value);
			}
		}

		private Results mResults;

		public ObservableCollection<string> Files { get; set; }

		public List<PlotSeries> Series { get; set; }
		public CSVFileData Data { get; set; }

		/// <summary>
		/// The legend lists a "Measured:" header, then the solid series, then an "Estimated:"
		/// header, then the dashed series. With no series it stays empty, so no headers appear.
		/// </summary>
		public List<object> SeriesLegend {
			get {
				List<object> ret = new List<object>();
				
				if(Series == null || Series.Count == 0) {
					return ret;
				}

				ret.Add(new PlotSeriesTitle("Measured:"));
				ret.AddRange(Series.Where(x => !x.IsDashed));
				ret.Add(new PlotSeriesTitle("Estimated:"));
				ret.AddRange(Series.Where(x => x.IsDashed));

				return ret;
			}
		}

		public PlotModel PlotModel { get; protected set; }

		public PlotViewModel(Results results) {

			Files = new ObservableCollection<string>();
			Series = new List<PlotSeries>();

			// Title has not been set yet at this point, so the plot model starts with its initial
			// value. The binding below is built with the property name "Title".
			SetResults(results);

			PlotModel = new PlotModel() {
				Title = Title,
				LegendPlacement = LegendPlacement.Inside,
				LegendPosition = LegendPosition.TopRight,
				LegendOrientation = LegendOrientation.Vertical,
				IsLegendVisible = false,
			};
			PlotModel.Axes.Add(new LinearAxis() {
				Title = "Time (sec)",
				Position = AxisPosition.Bottom,
				TitleFontWeight = System.Windows.FontWeights.Bold,
				AxisTitleDistance = 15,
				TitleFontSize = 15.0,
			});
			PlotModel.Axes.Add(new LinearAxis() {
				Title = "Temperature (°C)",
				Position = AxisPosition.Left,
				TitleFontWeight = System.Windows.FontWeights.Bold,
				AxisTitleDistance = 15,
				TitleFontSize = 15.0,
			});

			new CustomBinding(this, PlotModel) {
				Properties = new PropertyBinding[] { new PropertyBinding("Title") }
			};
		}


		/*
		 * Classes and routines that are being used by the View for binding
		 */
		public void SetResults(Results results) {
			mResults = results;

			Files.Clear();
			Series.Clear();

			// Read in all the .csv files from the input directory
			try {
				// Any failure while listing the directory is swallowed and leaves Files empty.
				var fl = Directory.GetFiles(results.InputDir, "*.csv");
				foreach (string file in fl) {
					Files.Add(file);
				}
			}
			catch { /* ignore errors */ }

			{
				// make sure we re-sort the files in "lexical" (alpha-numeric) order
				var alpha_files = new ObservableCollection<string>(
					Files.OrderBy(i => i, new AlphaNumericComparer())
				);
				// The existing collection is refilled rather than replaced, so anything bound to
				// Files keeps the same instance and sees the new order.
				Files.Clear();
				foreach (var i in alpha_files) {
					Files.Add(i);
				}
			}
		}

		protected void SetCurrentFile(string filename) {
			// The palette restarts, so the same columns get the same colours in every file that
			// shares the same header order.
			mNextColorIdx = 0;

			if (string.IsNullOrEmpty(filename)) {
				Title = "";
				return;
			}

			Title = Path.GetFileName(filename);

			CSVFileData data = new CSVFileData();
			// The filter limits the read to the columns returned by GetColumns.
			CSVFileHandler fh = new CSVFileHandler(mResults.TimeColumn, data) {
				Filter = this.GetColumns()
			};
			CSVUtils.ReadFile(filename, fh);
			UpdateData(data);
		}

		private List<string> GetColumns() {
			List<string> lists = new List<string>();
			lists.Add(mResults.TimeColumn);

			if(!String.IsNullOrEmpty(mResults.AmbColumn)) {
				lists.Add(mResults.AmbColumn);
			}

			// Each model's sensor columns must be loaded so the model can be evaluated against the
			// data.
			if(mResults.HasAmbient()) {
				var ambient = mResults.AmbModel;
				lists.AddRange(ambient.Sensors.Select(x => x.Name));
			}
			if(mResults.HasSkin()) {
				var hotspots = mResults.Hotspots;
				lists.AddRange(hotspots);
				foreach(string spot in hotspots) {
					var skin = mResults.SkinModel(spot);
					lists.AddRange(skin.Sensors.Select(x => x.Name));
				}
			}

			// Remove duplicates
			lists = lists.Distinct().ToList();

			return lists;
		}

		private void UpdateData(CSVFileData data) {
			this.Data = data;

			// Record which lines are visible
			var visible_set = this.Series.Where(x => x.IsVisible).Select(x => x.Title).ToList();

			//series may contain entires that were switched off (not visible) by user. 
			//When file is changed ,by default all series are visible
			UpdateSeries();
			UpdateEstimated();

			//Bring back the not visible series
			if (visible_set.Count > 0)
				this.Series.ForEach(s => s.IsVisible = visible_set.Contains(s.Title));
		}

		private void UpdateSeries() {
			this.Series.Clear();

			List<double> times = Data.GetColumn(mResults.TimeColumn);
			foreach(string column in Data.Header) {
				if(column == mResults.TimeColumn)
					continue;

				List<double> column_data = Data.GetColumn(column);

				PointCollection points = new PointCollection();
				// Points are paired by row index up to the shorter column. For example, 100 times
				// and 98 readings give 98 points.
				for(int i=0,mi=Math.Min(times.Count,column_data.Count);i<mi;i++) {
					points.Add(new System.Windows.Point() { X = times[i], Y = column_data[i] });
				}

				Color c = GetColorFor(column);
				// && binds tighter than ||. A series starts visible if it is the ambient column
				// and an ambient model exists, or if it is a hotspot column. All other sensors
				// start hidden.
				bool visible = column == mResults.AmbColumn && mResults.HasAmbient() || mResults.Hotspots.Any(h => h == column);
				Series.Add(new PlotSeries() {
					Title = column,
					Color = c,
					Points = points,
					IsVisible = visible
				});
			}
		}

		private void UpdateEstimated() {
			List<LinearModel> models = new List<LinearModel>();
			if(mResults.HasAmbient()) {
				models.Add(mResults.AmbModel);
			}
			foreach(var spot in mResults.Hotspots) {
				models.Add(mResults.SkinModel(spot));
			}

			foreach (var model in models) {   
				DataUtils.VectorPair estimate = DataUtils.Evaluate(Data, mResults.TimeColumn, mResults.AmbColumn, model);
				// A null estimate means the model adds no series.
				if (estimate != null)
				{
					Color color = GetColorFor(model.Name);

					PointCollection points = new PointCollection();
					for (int i = 0; i < estimate.X.Length; i++)
					{
						points.Add(new System.Windows.Point() { X = estimate.X[i], Y = estimate.Y[i] });
					}

					Series.Add(new PlotSeries()
					{
						Title = "* " + model.Name,
						Color = color,
						Points = points,
						IsDashed = true,
						IsVisible = true,
					});
				}
			}
		}

		private int mNextColorIdx;
		Random rnd = new Random();
		Color[] mPallete = GeneratePallete();

		/// <summary>
		/// Returns the colour of an existing series with the same title. Otherwise it takes the
		/// next palette entry.
		/// </summary>
		private Color GetColorFor(string sensor) {
			foreach(PlotSeries series in this.Series) {
				if(series.Title == sensor) {
					return series.Color;
				}
			}

			Color ret = mPallete[mNextColorIdx];
			// The index wraps with the modulo: after entry 16 of the 17 it returns to 0.
			mNextColorIdx = (mNextColorIdx + 1) % mPallete.Length;
			return ret;
		}

		private static Color[] GeneratePallete() {
			return new Color[] {
				Color.FromRgb(128,0,0), Color.FromRgb(0,128,0), Color.FromRgb(0,0,128), Color.FromRgb(128,128,128),
				Color.FromRgb(255,0,0), Color.FromRgb(0,255,0), Color.FromRgb(0,0,255), Color.FromRgb(0,255,255),
				Color.FromRgb(255,0,255), Color.FromRgb(255,255,0), Color.FromRgb(0,128,128), Color.FromRgb(128,0,128),
				Color.FromRgb(128,128,0), Color.FromRgb(255,0,128), Color.FromRgb(0,255,128), Color.FromRgb(128,0,255), 
				Color.FromRgb(0,128,255)
			};
		}

		#region Property Changed Notification

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}


		#endregion //Property Changed Notification
    }
}
