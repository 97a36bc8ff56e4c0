/*
 * Code-behind for the wizard step where the user picks source data files and an alternate settings
 * file. Added and deleted sources go through the FilesStepViewModel held in DataContext. After
 * each add, delete or rename, WarnAboutConflictingSourceNames compares source names with those
 * already in the platform. It shows or clears a warning and flags each conflicting SourceDataSet
 * so the list can mark it. The list is refreshed by hand after these changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Intel.NORLAVEX.TTC.CurveFitWizard.CurveFitModel;
using Intel.NORLAVEX.TTC.Models.Characterization;
using Microsoft.Win32;
using Button = System.Windows.Controls.Button;

namespace Intel.NORLAVEX.TTC.CurveFitWizard.CurveFitView
{
	/// <summary>
	/// Interaction logic for FilesStepView.xaml
	/// </summary>
	public partial class FilesStepView
	{
		public FilesStepView()
		{
			InitializeComponent();
		}

		public void DoAddFiles(object o)
		{
			var viewModel = (FilesStepViewModel) DataContext;
			var OpenDialog = new OpenFileDialog
			{
				Title = "Add files to platform",
				Multiselect = true,
				Filter = "Source Data Sets (*.txt, *.csv, *.xls, *.xlsx)|*.txt;*.csv;*.xls;*.xlsx"
			};
			bool? result = OpenDialog.ShowDialog();
			if (result == true)
			{
				// The filter keeps every chosen file when a view model is present and none
				// otherwise.
				var selection = OpenDialog.FileNames.Where(f => viewModel != null);
				foreach (string file in selection)
				{
					viewModel.AddSourceFile(file);
				}
				SourceDataSetList.Items.Refresh();
				WarnAboutConflictingSourceNames(); 
			}
		}

		private void WarnAboutConflictingSourceNames()
		{
			var viewModel = (FilesStepViewModel) DataContext;
			// The names of the platform's thermal and dependent sources form the set that new
			// sources are compared against.
			var allSourceNames = viewModel.Characterization.ThermalSources.Select(s => s.Name).ToList();
			allSourceNames.AddRange(viewModel.Characterization.DependentSources.Select(s => s.Name).ToList());

			// A source conflicts when its name equals a platform name, ignoring case under the
			// current culture, so a new "cpu" clashes with an existing "CPU".
			var sourcesWithNameConflicts = viewModel
				.BusinessObject.Sources
				.Where(sds1 => allSourceNames.Any(x => x.Equals(sds1.Name, StringComparison.CurrentCultureIgnoreCase)))
				.Select(sds2 => sds2.Name)
				.ToList();

			NameWarningLabel.Text = 
				(sourcesWithNameConflicts.Count > 0 ?
				 "The source names in red below are in conflict with sources already in the platform. " +
				 "To avoid replacing the existing sources, please change the conflicting source names." : "");

			// Every listed source is set again, so a source renamed away from a clash has its flag
			// cleared, not only new conflicts set.
			foreach (var sds in SourceDataSetList.Items.OfType<SourceDataSet>())
			{
				sds.ConflictsWithPlatform = sourcesWithNameConflicts.Any(s => s.Equals(sds.Name, StringComparison.CurrentCultureIgnoreCase));
			}
			SourceDataSetList.Items.Refresh();
		}

		public void DoDeleteFile(SourceDataSet setToDelete)
		{
		}

		public void DoAddKnobs(object o)
		{
			var viewModel = (FilesStepViewModel)DataContext;
			var openDialog = new OpenFileDialog
				{
					Title = "Use alternate settings file",
					Filter = "Settings files (*.txt)|*.txt"
				};
			bool? result = openDialog.ShowDialog();
			// The settings file is passed on only when the dialog was accepted and a view model
			// exists.
			if (result == true && viewModel != null)
			{
				viewModel.UseAlternateSettingsFile(openDialog.FileName);
			}
		}
			 
		private void SourceDataSetListUpdated(object sender, EventArgs e)
		{
		}

	    private void AddFilesButtonClicked(object sender, RoutedEventArgs e)
	    {
		    DoAddFiles(sender);
	    }

	    private void AddKnobsButtonClicked(object sender, RoutedEventArgs e)
	    {
		    DoAddKnobs(sender);
	    }

		private void SourceNameChanged(object sender, RoutedEventArgs routedEventArgs)
		{
			WarnAboutConflictingSourceNames();
		}

		private void DeleteSourceButtonClicked(object sender, RoutedEventArgs e)
		{
			Button button = sender as Button;
			if (button == null)
				return;

			// ContainerFromElement finds the ListBoxItem holding the clicked button, and that
			// item's content is the row's SourceDataSet.
			ListBoxItem listBoxTemp = SourceDataSetList.ContainerFromElement(button) as ListBoxItem; 
			if (listBoxTemp == null)
				return;

			var setToDelete = listBoxTemp.Content as SourceDataSet;
			if (setToDelete != null)
			{
				var viewModel = (FilesStepViewModel) DataContext;
				viewModel.Sources.Remove(setToDelete);
				// Conflicts are checked again because removing a source may clear the warning.
				WarnAboutConflictingSourceNames();
				SourceDataSetList.Items.Refresh();
			}
		}
	}
}
