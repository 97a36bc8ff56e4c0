using Intel.NORLAVEX.Common;
using Intel.NORLAVEX.Common.Interfaces;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.Common.ViewModels;
using Intel.NORLAVEX.Framework;
using Intel.NORLAVEX.Framework.DocumentModel;
using Intel.NORLAVEX.Framework.Library;
using Intel.NORLAVEX.PowerBoss.DocumentModel;
using Intel.NORLAVEX.PowerBoss.XMLClass;
using Intel.NORLAVEX.TTC.Interfaces.DocumentModel;
using Intel.NORLAVEX.TTC.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;

namespace Intel.NORLAVEX.PowerBoss
{
    /// <summary>
    /// Controls how user can select a PowerBoss project
    /// </summary>
    [Export(typeof(IPowerBossProjectSelector))]
    public class PowerBossProjectSelector : IPowerBossProjectSelector, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// NEW means a project will be created on confirm; EXISTING means SelectedProject is opened
        /// as is.
        /// </summary>
        public enum SelectionEnum
        {
            NEW,
            EXISTING
        };

        /// <summary>
        /// Display name of the catalog entry that stands for a fresh platform file in a new project
        /// folder rather than a library platform.
        /// </summary>
        private const string NEW_PROJECT_NAME = "<New>";

        #region INotifyPropertyChanged Implementation

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invokes the PropertyChanged event
        /// </summary>
        /// <param name="prop"></param>
        private void OnUpdate(string prop)
        {
            // The event is null while nothing is subscribed.
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
            }
        }

        #endregion

        #region Imported Properties

        /// <summary>
        /// The PowerBoss Workspace folder
        /// </summary>
        [Import(typeof(IWorkspace))]
        public IWorkspace Workspace { get; set; }

        /// <summary>
        /// The PowerBoss Application Shell
        /// </summary>
        [Import(typeof(IShell))]
        public IShell Shell { get; set; }

        /// <summary>
        /// Message Box Service used to display UI
        /// </summary>
        [Import(typeof(IMessageBoxService))]
        public IMessageBoxService MessageBoxService { get; set; }

        /// <summary>
        /// Platform libraries
        /// </summary>
        [ImportMany(typeof(ILibrary), AllowRecomposition = true)]
        public IEnumerable<ILibrary> Libraries { get; set; }

        #endregion

        /// <summary>
        /// Check if already project selected
        /// </summary>
        public bool ProjectExists
        {
            // Derived from SelectedProject, so its change is raised from that setter.
            get
            {
                return SelectedProject != null;
            }
        }

        #region Private Data

        private CatalogViewModel _platforms;
        private CatalogItemViewModel _selectedPlatform;
        private IEnumerable<IPowerBossProject> _projects;
        private IPowerBossProject _selectedProject;
        /// <summary>
        /// Stays NEW until a project is selected, since nothing is selected at start.
        /// </summary>
        private SelectionEnum _selectionType = SelectionEnum.NEW;

        #endregion

        #region Public Properties

        /// <summary>
        /// The list of platforms associated with the project workspace
        /// Raise property changed events when list is updated
        /// </summary>
        public CatalogViewModel Platforms
        {
            get
            {
                return _platforms;
            }
            protected set
            {
                // The new list is published before the selection is checked, so bindings see the
                // list before the selection that belongs to it.
                _platforms = value;
                this.OnUpdate("Platforms");
                // Select first item  if not selected  or selection does not exist in new list
                if (SelectedPlatform == null ||
                    !value.Contains(SelectedPlatform))
                {
                    // A selection missing from the new list is replaced by the first entry, or
                    // cleared when the list is empty.
                    this.SelectedPlatform = (value.Count() == 0) ? null : value.First();
                }
                else if (SelectedPlatform == null)
                {
                    Projects = new List<IPowerBossProject>();
                }
                else
                {
                    // The selection survives, but its project list is rebuilt, because the
                    // workspace may have changed since it was built.
                    UpdateProjects(SelectedPlatform.Source);
                }
            }
        }


        /// <summary>
        /// The platform that a new or existing project will use
        /// </summary>
        public CatalogItemViewModel SelectedPlatform
        {
            get
            {
                return _selectedPlatform;
            }
            set
            {
                // A null platform leaves Projects as it was.
                _selectedPlatform = value;
                this.OnUpdate("SelectedPlatform");
                // update the project list whenever the platform selection changes
                if(value != null)
                {
                    UpdateProjects(value.Source);
                }
            }
        }


        /// <summary>
        /// A list of existing projects for the selected platform
        /// </summary>
        public IEnumerable<IPowerBossProject> Projects
        {
            get
            {
                return _projects;
            }
            set
            {
                _projects = value;
                this.OnUpdate("Projects");
                // Select first item  if not selected  or selection does not exist in new list
                if (SelectedProject == null || !value.Contains(SelectedProject))
                {
                    // A kept selection stays; otherwise the first project is taken, or none.
                    // Setting it also sets SelectionType.
                    this.SelectedProject = (value.Count() == 0) ? null : value.First();
                }
            }
        }

        /// <summary>
        /// The selected existing project
        /// </summary>
        public IPowerBossProject SelectedProject
        {
            get
            {
                return _selectedProject;
            }
            set
            {
                _selectedProject = value;
                OnUpdate("SelectedProject");
                // ProjectExists is computed from this field and has no setter of its own to raise
                // it.
                OnUpdate("ProjectExists");
                // An empty selection always means NEW, so choosing a platform with no projects
                // switches the dialog to creating one.
                this.SelectionType = _selectedProject == null ?
                    SelectionEnum.NEW :
                    SelectionEnum.EXISTING;
            }
        }

        /// <summary>
        /// The current selection type (NEW/EXISTING)
        /// </summary>
        public SelectionEnum SelectionType
        {
            get
            {
                return _selectionType;
            }
            set
            {
                _selectionType = value;
                this.OnUpdate("SelectionType");
            }
        }

        #endregion

        /// <summary>
        /// Update the existing projects list for the specified platform
        /// </summary>
        /// <param name="platform"></param>
        private void UpdateProjects(FileSource platform)
        {
            List<IPowerBossProject> projects = new List<IPowerBossProject>();
            // The "<New>" entry gets an empty list, which clears SelectedProject and forces NEW.
            if (platform != null && platform.Name != NEW_PROJECT_NAME)
            {
                foreach (var item in Workspace.Children)
                {
                    var pbp = item as IPowerBossProject;
                    // Only projects whose platform source equals the given source are listed; a
                    // project without a platform or source is left out.
                    if (pbp != null && (pbp as PowerBossProject) != null && (pbp as PowerBossProject).Platform != null &&
                        (pbp as PowerBossProject).Platform.Source != null && (pbp as PowerBossProject).Platform.Source.Equals(platform))
                    {
                        projects.Add(pbp);
                    }
                }
            }
            this.Projects = projects;
        }

        /// <summary>
        /// Determine whether an existing project should be opened or a new project created
        /// and carry out the selection.
        /// Returns the finished project or null if greater user interaction is required.
        /// </summary>
        /// <param name="EnableNew">Switch to enable new project in selector</param>
        /// <returns></returns>
        public IPowerBossProject CreateProject(bool EnableNew)
        {
            // attempt to build the platform list
            CatalogViewModel tempPlat = GetPlatformList();

            if (EnableNew)
            {
                // Appends at the end: with 3 platforms, "<New>" goes in at index 3.
                int count = (tempPlat != null && tempPlat.Count() > 0) ? tempPlat.Count() : 0;
                tempPlat.Insert(count, new CatalogItemViewModel(new FileSource() { Name = NEW_PROJECT_NAME }));
            }
            // The "<New>" entry is in the list before the setter picks its selection, so a
            // workspace without library platforms still starts with one selected.
            Platforms = tempPlat;
            
           
                var dialog = new PowerBossProjectSelectorView
                {
                    Owner = Shell as Window,
                    DataContext = this
                };
                {
                    {
                        // users cancels out
                        bool? result = dialog.ShowDialog();
                        // Both Cancel (false) and a closed dialog with no result (null) return
                        // null.
                        if (result != true)
                        {
                            return null;
                        }
                        IPowerBossProject proj = null;
                        // The wait cursor stays up only while the project is built and is dropped
                        // when the using block ends.
                        using (new Intel.NORLAVEX.Common.Utilities.WaitCursor())
                        {
                            // finish creating the project
                            proj = DoCreateProject();
                        }
                        return proj;
                    }
                }
            
            
        }

        /// <summary>
        /// Perform the create operation when selector is complete 
        /// </summary>
        /// <returns>The project to use</returns>
        private IPowerBossProject DoCreateProject()
        {
            // For EXISTING this project is returned unchanged apart from the platform name set at
            // the end.
            IPowerBossProject proj = SelectedProject;
            if (SelectionType == SelectionEnum.NEW)
            {
                // create new project
                PowerBossData bossdata = null;
                // Fallback name used when no characterization data is loaded.
                string name = "Power Boss";
                if (SelectedPlatform.Name != NEW_PROJECT_NAME)
                {
                    // Create In Existing Platform
                    // use the charzn name
                    ConfigFile configFile = new ConfigFile(SelectedPlatform.Source);
                    try
                    {
                        bossdata = configFile.GetCharacterization(false);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        // A characterization that fails to load shows its message and creates no
                        // project.
                        return null;
                    }
                    if (bossdata != null)
                    {
                        name = bossdata.Filename;
                    }

                    // create the project
                    PowerBossProject newProj = PowerBossProject.Create(this.Workspace,
                        this.Workspace.PickNewName(name));
                    // copy the platform info over
                    newProj.Platform = bossdata;
                    proj = newProj;
                }
                else
                {
                    // Create New Platform
                    // create the project
                    PowerBossProject newProj = PowerBossProject.Create(this.Workspace,
                        this.Workspace.PickNewName("Power Boss"));
                    // The platform file is placed inside the new project's own folder, so
                    // GetPlatformList will list this project next time.
                    string path = System.IO.Path.Combine(newProj.BaseDirectory, "Power Boss.xml");

                    PowerBossData charData = new PowerBossData() { Source = new FileSource(path) };

                    // Associate Integrated Platform
                    
                    charData.SaveModelInstance(new ConfigFile { Location = path }, null, false);
                    // set as platform
                    newProj.Platform = charData;
                    proj = newProj;
                }
            }

            //  finish setting up the project by setting important parameters
            proj.Characterization.SelectedPlateFormName = SelectedPlatform.Name;

            return proj;
        }

        /// <summary>
        /// Build a platform list with the appropriate names followed by any existing projects
        /// </summary>
        /// <returns>the platform list with projects</returns>
        private CatalogViewModel GetPlatformList()
        {
            CatalogViewModel platforms = new CatalogViewModel(
                    string.Empty,
                    ConfigSettings.PowerBossCharacterizationFolderName) {Libraries = this.Libraries};
            // Fills the catalog from Libraries before project entries are added.
            platforms.Refresh();

            bool do_sort = false;
            // find all existing projects and add them to the list (mark comment as PROJECT)
            Workspace.VisitSubtreeExt(item =>
            {
                // ignore the root folder object and subfolders
                if (item == Workspace || item.ItemType == PredefinedTypes.FOLDER)
                {
                    // The root and folders are walked only to reach the projects inside them.
                    return VisitStatus.CONTINUE;
                }
                if (item is IPowerBossProject)
                {
                    IPowerBossProject proj = item as IPowerBossProject;
                    // sometimes project doesn't have valid platform assigned
                    if (proj.Characterization == null)
                    {
                        // A project with no characterization is left out of the list.
                        return VisitStatus.SKIP;
                    }
                    // indicate that this only work if characterization is inside the project folder
                    if (FileUtilities.IsInSubDirectory(proj.Characterization.CharacterizationFile.Source.FullPath,
                        proj.BaseDirectory))
                    {
                        // With entries present, each project goes in ahead of the last one: with 4
                        // entries it is inserted at index 3.
                        if (platforms.Count() > 0)
                        {
                            platforms.Insert(
                                platforms.Count() - 1,
                                new CatalogItemViewModel(
                                    new FileSource(proj.Characterization.CharacterizationFile.Source.FullPath) { Name = proj.Name })
                                { Comment = "Project" });
                        }
                        else
                        {
                            platforms.Insert(
                                platforms.Count(),
                                new CatalogItemViewModel(
                                    new FileSource(proj.Characterization.CharacterizationFile.Source.FullPath) { Name = proj.Name })
                                { Comment = "Project" });
                        }
                        do_sort = true;
                    }
                }
                // Nothing inside a project or any other item is visited.
                return VisitStatus.SKIP;
            });
            // The catalog is re-sorted only when project entries were mixed in.
            if (do_sort)
            {
                platforms.Sort();
            }
            return platforms;
        }

        /// <summary>
        /// Sets the platform selection for an existing file picked by the user 
        /// </summary>
        /// <param name="path"></param>
        internal void SetSelectedFile(string path)
        {
            CatalogItemViewModel selected = new CatalogItemViewModel(
               LibraryPathResolver.GetLibraryItem(path));
            // A path that matches no library gets the "Custom" comment.
            if (String.IsNullOrEmpty(selected.Source.Library))
            {
                // no library match: set comment as Custom
                selected.Comment = "Custom";
            }
            // An entry with the same source is reused, so picking a listed file adds no duplicate.
            CatalogItemViewModel tmp = _platforms.FirstOrDefault(x => x.Source == selected.Source);
            if (tmp == null)
            {
                // A new file goes at the top of the list.
                _platforms.Insert(0, selected);
            }
            else
            {
                selected = tmp;
            }
            // Through the setter, so the project list is rebuilt for this file.
            SelectedPlatform = selected;
        }
    }
}
