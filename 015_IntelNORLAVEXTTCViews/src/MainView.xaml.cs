/*
 * Lets the user pick power profile and thermal policy files for a MainViewModel through XAML-bound
 * commands. The constructor attaches the view model first, then builds the commands, then loads
 * the XAML, so bindings find both ready. Each command shows an open-file dialog rooted in a
 * per-user folder and stores the chosen file on the view model as a new wrapped selection.
 * Dropdown-open handlers ask the view model to reload its profile and policy lists so the choices
 * reflect the files currently on disk.
 */
using Intel.NORLAVEX.TTC.ViewModels;
using System;
using System.ComponentModel.Composition;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Common.Commands;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.Common;
using Intel.NORLAVEX.Common.Views;

namespace Intel.NORLAVEX.TTC.Views
{
    public partial class MainView : ViewBase
    {
        #region Constructor

        public MainView(MainViewModel view_model)
        {
            // Must come before the commands are built, because their delegates read the view model
            // through the MainViewModel property.
            this.SetViewModel(view_model);
            // The power profile command can run only while a characterization is selected; the
            // thermal policy command below can always run.
            this.OpenPowerProfileCommand = new DelegateCommand((param) => DoOpenPowerProfile(param),
                                                               (p) => (MainViewModel.SelectedCharacterization != null));
            this.OpenThermalManagementPolicyCommand = new DelegateCommand((obj) => DoOpenThermalPolicy(obj), (x) => { return true; });
            this.InitializeComponent();
        }

        #endregion //Constructor

        #region Delegates

        public delegate void EditFileHandler(object sender, string file);

        #endregion // Delegates

        #region Properties

        public System.Windows.Input.ICommand OpenPowerProfileCommand { get; set; }
        public System.Windows.Input.ICommand OpenPlatformEditorCommand { get; set; }
        
        public System.Windows.Input.ICommand OpenThermalManagementPolicyCommand { get; set; }

        #endregion // Properties

        #region Event Handlers
        /// <summary>
        /// Event triggered when user opens the dropdown to select a profile to load, so refresh list.
        /// </summary>
        private void OnRefreshProfilesList(object sender, EventArgs e)
        {
            MainViewModel.RefreshProfiles();
        }
        /// <summary>
        /// Event triggered when user opens the dropdown to select a policy to load, so refresh list.
        /// </summary>
        private void OnRefreshPolicyList(object sender, EventArgs e)
        {
            MainViewModel.RefreshPolicies();
        }

        private void DoOpenPowerProfile(object param)
        {
            string pp_folder = FileUtilities.GetUserFolder(ConfigSettings.PowerProfileDefinitionFolderName);
            // One filter entry lists both extensions, separated by a semicolon, so both kinds of
            // file show in the dialog together.
            string filter = "Power Profiles|*." + ConfigSettings.PowerProfileFileExtension + ";*." + ConfigSettings.PowerProfileDefinitionFileExtension;
            string file = ShowOpenFileDialog(
                                     "Open Power Profile",
                                      filter,
                                      pp_folder,
                                      null);

            // A null result leaves the current selection unchanged.
            if (file != null)
            {
                MainViewModel.SelectedPowerProfile = new ConfigFile(new FileSource(file));
            }

        }

        /// <summary>
        /// Opens a Thermal Management Policy XML.
        /// </summary>
        /// <param name="obj"></param>
        private void DoOpenThermalPolicy(object obj)
        {
            string policy_folder = FileUtilities.GetUserFolder(ConfigSettings.ThermalManagementPolicyFolderName);
            string file = ShowOpenFileDialog("Open Thermal Policy", "Thermal Policy Files|*." + ConfigSettings.ThermalManagementPolicyFileExtension, policy_folder, null);

            if (file != null)
            {
                MainViewModel.SelectedPolicy = new CatalogItemViewModel(new FileSource(file));
            }

        }

        #endregion //Event Handlers

        #region Private Properties

        private MainViewModel MainViewModel
        {
            get
            {
                // `as` yields null when the attached view model is not a MainViewModel, and every
                // member access through this property then throws.
                return this.ViewModel as MainViewModel;
            }
        }

        #endregion // Private Properties
    }
}
