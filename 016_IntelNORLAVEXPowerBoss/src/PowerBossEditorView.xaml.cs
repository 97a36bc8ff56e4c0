using Intel.NORLAVEX.Common;
using Intel.NORLAVEX.Common.Behaviors;
using Intel.NORLAVEX.Common.Commands;
using Intel.NORLAVEX.Common.Interfaces;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.Common.Views;
using Intel.NORLAVEX.Framework;
using Intel.NORLAVEX.PowerBoss.ViewModel;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Intel.NORLAVEX.PTherm;

namespace Intel.NORLAVEX.PowerBoss
{
    /// <summary>
    /// Interaction logic for PowerBossEditorView.xaml
    /// </summary>
    public partial class PowerBossEditorView : Intel.NORLAVEX.Common.Views.ViewBase, IMenuProvider, IEditor, ISavableElement, IClosableElement, INotifyPropertyChanged
    {
        private const string SAVE_LOAD_PLATFORM_USER_SETTING_KEY = "PlatformEditorView-Save-Load-PlatformCharacterization";
        public event PropertyChangedEventHandler PropertyChanged;
        public event DocumentSavedHandler DocumentSaved;

        #region ICommands

        /// <summary>
        /// Save Command
        /// </summary>
        public ICommand SaveCommand { get; set; }

        /// <summary>
        /// Save As Command
        /// </summary>
        public ICommand SaveAsCommand { get; set; }

        #endregion

        /// <summary>
        /// Creates an instance of the power boss editor view.
        /// </summary>
        /// <param name="viewModel">The power boss view.</param>
        public PowerBossEditorView(PowerBossViewModel viewModel)
        {
            this.PowerBossEditorViewModel = viewModel;
            viewModel.PropertyChanged += new PropertyChangedEventHandler(this.PlatformEditorViewModel_PropertyChanged);
            this.SaveCommand = new DelegateCommand(this.DoSavePlatform, this.CanSavePlatform);
            this.SaveAsCommand = new DelegateCommand(this.DoSavePlatformAs, this.CanSavePlatform);

            InitializeComponent();
            this.MenuContainer = new MenuContainer();
        }

        public PowerBossViewModel PowerBossEditorViewModel { get; set; }

        public void PlatformEditorViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
             
        }

        /// <summary>
        /// Handles the OnSave event of the Platform Editor View.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnSave(object sender, ExecutedRoutedEventArgs e)
        {
            this.DoSavePlatform(sender);
            // Marking the event handled keeps the Save command from routing on to outer command
            // bindings.
            e.Handled = true;
        }

        /// <summary>
        /// Handles the OnSaveAs event of the Platform Editor View.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnSaveAs(object sender, ExecutedRoutedEventArgs e)
        {
            this.DoSavePlatformAs(sender);
            // Marking the event handled keeps the Save As command from routing on to outer command
            // bindings.
            e.Handled = true;
        }

        /// <summary>
        /// Handles the OnCanExecuteSave event of the Platform Editor View.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCanExecuteSave(object sender, CanExecuteRoutedEventArgs e)
        {
            // Save and Save As share this check, and CanSavePlatform always returns true, so both
            // commands are always enabled.
            e.CanExecute = this.CanSavePlatform(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Determines whether this platform can save.
        /// </summary>
        /// <param name="arg">Not applicable</param>
        /// <returns>always true.</returns>
        private bool CanSavePlatform(object arg)
        {
            return true;
        }

        /// <summary>
        /// Does the save platform.
        /// </summary>
        /// <param name="obj">Not Applicable.</param>
        private void DoSavePlatform(object obj)
        {            
            this.SavePlatform("Save Power Boss Characterization");
        }

        /// <summary>
        /// Does the save platform as.
        /// </summary>
        /// <param name="obj">Not Applicable.</param>
        private void DoSavePlatformAs(object obj)
        {
            this.SavePlatform("Save Power Boss Characterization As", true);
        }

        /// <summary>
        /// Saves the platform.
        /// </summary>
        /// <param name="caption">The caption.</param>
        /// <param name="saveAs">if set to <c>true</c> [save as].</param>
        /// <returns></returns>
        private bool SavePlatform(string caption, bool saveAs = false)
        {
            string chrFilePath = this.PowerBossEditorViewModel.Filepath;
            // A file location is asked for only when the document has no path yet or on Save As;
            // otherwise the save overwrites the current path.
            if (chrFilePath == null || saveAs)
            {

                //get service chrs folder' path in user's home folder.
                string servicesFolder = FileUtilities.GetUserFolder(ConfigSettings.PowerBossCharacterizationFolderName);

                // The dialog opens in the characterization folder under the user's home folder and
                // suggests the characterization's file name with the characterization extension.
                chrFilePath = this.ShowSaveFileDialog(caption, "Characterizations|*." + ConfigSettings.CharacterizationFileExtension,
                    servicesFolder, this.PowerBossEditorViewModel.Characterization.Filename + "." + ConfigSettings.CharacterizationFileExtension, SAVE_LOAD_PLATFORM_USER_SETTING_KEY);

                //User cancelled
                if (chrFilePath == null)
                {
                    // A null path means the user cancelled the dialog: nothing is written,
                    // DocumentSaved is not raised, and CanClose keeps the editor open.
                    return false;
                }
            }
            try
            {
                // The name is taken from the text box right before writing so the saved file holds
                // what the user typed; it sits inside the try so a failure here is reported like
                // any save error.
                this.PowerBossEditorViewModel.Name = txtName.Text;
                this.PowerBossEditorViewModel.SaveCharacterization(chrFilePath);
            }
            catch (Exception ex)
            {
                // Any exception is shown to the user with its message, and false is returned so a
                // pending close is stopped and DocumentSaved is not raised.
                this.MessageBoxService.ShowError("Error saving power boss characterization", ex.Message, ex);
                return false;
            }
            // Raised only after SaveCharacterization returned without throwing.
            this.NotifyDocumentSaved();
            return true;
        }

        private void NotifyPropertyChanged(string p)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(p));
        }

        private void NotifyDocumentSaved()
        {
            // The event is null when nothing has subscribed.
            if (this.DocumentSaved != null)
                this.DocumentSaved(this);
        }


        #region IMenuProvider Members

        /// <summary>
        /// Gets the menu container.
        /// </summary>
        public MenuContainer MenuContainer { get; protected set; }

        #endregion

        #region IClosableElement Members

        /// <summary>
        /// Gets or sets the document path.
        /// </summary>
        public string DocumentPath
        {
            get
            {
                return this.PowerBossEditorViewModel.Filepath;
            }
            set
            {
                // Listeners are notified only on a real change, so assigning the same path raises
                // no DocumentPath event.
                if (this.PowerBossEditorViewModel.Filepath != value)
                {
                    this.PowerBossEditorViewModel.Filepath = value;
                    this.NotifyPropertyChanged("DocumentPath");
                }
            }
        }

        /// <summary>
        /// Determines whether the editor can close.
        /// </summary>
        /// <returns></returns>
        public bool CanClose()
        {
            // Yes saves, No closes without saving, Cancel keeps the editor open.
            var result = MessageBox.Show("Platform definition was modified.\nSave changes?", "Question", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.Cancel)
                return false;

            if (result == MessageBoxResult.No)
                return true;

            // The editor closes only if the save succeeds; a cancelled file dialog or a save error
            // keeps it open.
            return this.SavePlatform("Save Platform");

        }

        private bool CanExecute(object parameter)
        {
            return true;
        }

        #endregion

    }
}
