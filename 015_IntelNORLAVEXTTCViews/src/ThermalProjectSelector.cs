using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Intel.NORLAVEX.Common;
using Intel.NORLAVEX.Common.Interfaces;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.Framework;
using Intel.NORLAVEX.Framework.DocumentModel;
using Intel.NORLAVEX.Framework.Library;
using Intel.NORLAVEX.TTC.Interfaces.DocumentModel;
using Intel.NORLAVEX.TTC.Models.DocumentModel;
using Intel.NORLAVEX.TTC.Models;
using Intel.NORLAVEX.TTC.ViewModels;
using Microsoft.Win32;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;

namespace Intel.NORLAVEX.TTC.Views
{
    /// <summary>
    /// Returns an empty project without a dialog and ignores EnableNew.
    /// </summary>
    public class DummyThermalProjectSelector : IThermalProjectSelector
    {
        public IThermalProject CreateProject(bool EnableNew)
        {
            return new ThermalProject();
        }
    }
	[Export(typeof(IThermalProjectSelector))]
	public class ThermalProjectSelector : IThermalProjectSelector, INotifyPropertyChanged
	{
		/// <summary>
		/// Name of the placeholder platform entry. It never lists projects, and a project created
		/// from it has no characterization.
		/// </summary>
		private const string NEW_PROJECT_NAME = "<New>";

		public enum SelectionEnum { NEW, EXISTING };
        
        public event PropertyChangedEventHandler PropertyChanged;

		#region Fields

		private CatalogViewModel _platforms;
		private CatalogItemViewModel _selectedPlatform;
		private IEnumerable<IThermalProject> _projects;
		private IThermalProject _selectedProject;
		private SelectionEnum _selectionType;

		#endregion
    
		#region Imports

        [Import(typeof(IWorkspace))]
        public IWorkspace Workspace { get; set; }

		[Import(typeof(Framework.IShell))]
		public Framework.IShell Shell { get; set; }

		[Import(typeof(IMessageBoxService))]
		public IMessageBoxService MessageBoxService { get; set; }

		[ImportMany(typeof(ILibrary), AllowRecomposition = true)]
		public IEnumerable<ILibrary> Libraries { get; set; }

		#endregion
    
		#region property members
		public bool ProjectExists { get { return SelectedProject != null; } }

		public CatalogViewModel Platforms
		{
			get { return _platforms; }
			protected set
			{
				_platforms = value;
				OnUpdate("Platforms");
				// Keeps the selected platform only if the new catalog still contains it. Otherwise
				// the first entry is chosen, or null for an empty catalog.
				if (SelectedPlatform == null || !value.Contains(SelectedPlatform))
				{
					SelectedPlatform = value.Count() == 0 ? null : value.First();
				}
				else if (SelectedPlatform == null)
				{
					Projects = new List<IThermalProject>();
				}
				else
				{
					UpdateProjects(SelectedPlatform.Source);
				}

			}
		}
		public CatalogItemViewModel SelectedPlatform
		{
			get { return _selectedPlatform; }
			set
			{
				_selectedPlatform = value;
				OnUpdate("SelectedPlatform");
				// A null platform leaves Projects unchanged.
				if (value != null)
				{
					UpdateProjects(value.Source);
				}
			}
		}

		public IEnumerable<IThermalProject> Projects
		{
			get { return _projects; }
			set
			{
				_projects = value;
				OnUpdate("Projects");
                // Same rule as Platforms: keep the selection if still listed, otherwise take the
                // first entry or null.
                if (SelectedProject == null || !value.Contains(SelectedProject))
                {
                    SelectedProject = value.Count() == 0 ? null : value.First();
                }
			}
		}
		public IThermalProject SelectedProject
		{
			get { return _selectedProject; }
			set
			{
				_selectedProject = value;

				OnUpdate("SelectedProject");
				OnUpdate("ProjectExists");

				// No selected project means a new one will be created, which DoCreateProject
				// relies on.
				SelectionType = _selectedProject == null ? SelectionEnum.NEW : SelectionEnum.EXISTING;
			}
		}
		public SelectionEnum SelectionType
		{
			get { return _selectionType; }
			set
			{
				_selectionType = value;
				OnUpdate("SelectionType");
			}
		}

		#endregion

		#region Private Methods
		private void OnUpdate(string prop)
		{
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(prop));
            }
		}
		private void UpdateProjects(FileSource platform)
		{
			List<IThermalProject> projects = new List<IThermalProject>();

			if (platform != null && platform.Name != NEW_PROJECT_NAME)
			{
                foreach (var item in Workspace.Children)
                {
                    var project = item as IThermalProject;
                    // A project is listed only when its platform's Source equals the chosen
                    // platform.
                    if (project != null && project.Platform != null
                        && project.Platform.Source.Equals(platform))
                        projects.Add(project);
                }
			}

			Projects = projects;
		}

        public IThermalProject CreateProject(bool EnableNew)
        {
            var platforms = GetPlatformList();
            Platforms = platforms;

            // Inserted after Platforms is assigned, so the setter's first-entry default is a real
            // platform, not the placeholder.
            if (EnableNew)
                platforms.Insert(0, new CatalogItemViewModel( new FileSource() { Name = ThermalProjectSelector.NEW_PROJECT_NAME}    ));
            
            var dialog = new ThermalProjectSelectorView()
            {
                Owner = Shell as Window,
                DataContext = this,
            };

            // A cancelled or closed dialog (false or null) returns null.
            if (dialog.ShowDialog() != true)
                return null;

            IThermalProject project = null;
            using (new WaitCursor())
            {
                project = DoCreateProject();
            }

            return project;
        }

		private IThermalProject DoCreateProject()
		{
			var project = SelectedProject;

			// For EXISTING the selected project is returned unchanged.
			if (SelectionType == SelectionEnum.NEW)
			{
				ITransientCharacterization characterization = null;
				var name = "ThermalProject";

				// The placeholder skips loading, so the project keeps the name "ThermalProject"
				// and a null Platform.
				if (SelectedPlatform.Name != NEW_PROJECT_NAME)
				{
					var config = new ConfigFile(SelectedPlatform.Source);
					try
					{
						characterization = config.GetCharacterization(false);
					}
					catch(Exception e)
					{
						// A characterization that fails to load is reported, and the caller gets
						// null just as for a cancel.
						MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
						
						// Characterization File isn't valid.  Quit out of subroutine
						return null;
					}
					name = characterization.Filename;
				}
				
				project = ThermalProject.Create(Workspace, Workspace.PickNewName(name));
				project.Platform = characterization;
			}
			return project;
		}
        private CatalogViewModel GetPlatformList()
        {
            CatalogViewModel platforms = new CatalogViewModel("", ConfigSettings.CharacterizationFolderName)
            {
                Libraries = Libraries
            };

            platforms.Refresh();

            // Now add project characterizations, but only if they are in a subdirectory of
            // the project directory
            bool do_sort = false;                       //  sort if we have added anything

            Workspace.VisitSubtreeExt(item =>
            {
                // Only the workspace root and folders are descended into. Any other item ends its
                // branch, so only top-level projects under folders are examined.
                if (item == Workspace || item.ItemType == PredefinedTypes.FOLDER)
                    return VisitStatus.CONTINUE;
                                
                if (item is IThermalProject)
                {
                    var project = item as IThermalProject;
                    if (project.Characterization == null)
                        return VisitStatus.SKIP;
                    
                    // Only characterizations stored under the project's own base directory are
                    // offered. They are labelled "Project" and named after the project.
                    if (FileUtilities.IsInSubDirectory(project.Characterization.CharacterizationFile.Source.FullPath, project.BaseDirectory))
                    {                        
                        // With 5 entries this inserts at index 4, before the last one. The
                        // position is temporary, because any insertion triggers the sort below.
                        platforms.Insert(platforms.Count() - 1, new CatalogItemViewModel(new FileSource(project.Characterization.CharacterizationFile.Source.FullPath) { Name=project.Name}       )
                        {
                            Comment = "Project"
                        });
                        do_sort = true;
                    }
                }
                
                return VisitStatus.SKIP;
            });

            // Sort the combo list
            if (do_sort)
                platforms.Sort();

            return platforms;
        }
        
        internal void SetSelectedFile(string path)
        {
            // A path not resolved to a library is labelled "Custom".
            CatalogItemViewModel selected = new CatalogItemViewModel(LibraryPathResolver.GetLibraryItem(path));
            if(string.IsNullOrEmpty(selected.Source.Library))
            {
                selected.Comment = "Custom";
            }
            // An existing entry whose Source is == to this one is reused, so the catalog gets no
            // duplicate. A new entry goes to the top.
            var found = _platforms.FirstOrDefault(x => x.Source == selected.Source);
            if (found == null)
            {
                _platforms.Insert(0, selected);
            }
            else
            {
                selected = found;
            }

			// Assigning through the property refreshes Projects for the chosen file.
			SelectedPlatform = selected;
        }
        #endregion
}
}
