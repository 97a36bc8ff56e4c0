/*
 * Hosts the power profile editor view model as a document page; the document path, save command
 * and dirty flag all come from that view model. Closing with unsaved changes asks whether to save.
 * A save started here raises DocumentSaved only when the view model reports no changes afterwards,
 * so a failed or abandoned save is not announced.
 */
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Intel.NORLAVEX.Common.Views;
using Intel.NORLAVEX.Framework;
using Intel.NORLAVEX.TTC.ViewModels;

namespace Intel.NORLAVEX.TTC.Views.PowerProfile
{
    /// <summary>
    /// Editor page of a power profile definition: its segments and, for the selected one, the
    /// values of the sources.
    /// </summary>
    public partial class PowerProfileEditorView : ViewBase, IEditor
    {
        public PowerProfileEditorView(PowerProfileEditorViewModel viewModel)
        {
            // The view model is set before InitializeComponent, so it is already in place when the
            // XAML loads.
            SetViewModel(viewModel);
            InitializeComponent();
        }

        public PowerProfileEditorViewModel PowerProfileEditorViewModel
        {
            get { return ViewModel as PowerProfileEditorViewModel; }
        }

        #region IEditor

        public event DocumentSavedHandler DocumentSaved;

        public event PropertyChangedEventHandler PropertyChanged;

        public string DocumentPath
        {
            get { return PowerProfileEditorViewModel.Filepath; }
            set { PowerProfileEditorViewModel.Filepath = value; }
        }

        public ICommand SaveCommand
        {
            get { return PowerProfileEditorViewModel.SaveCommand; }
        }

        /// <summary>
        /// Unsaved changes are offered for saving; Cancel keeps the page open.
        /// </summary>
        public bool CanClose()
        {
            if (!PowerProfileEditorViewModel.HasChanges)
                return true;

            var result = MessageBox.Show("Power profile " + Path.GetFileName(DocumentPath) + " was modified.\nSave changes?", "Question", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.Cancel)
                return false;
            // Yes saves and then closes even if changes remain after the save; No closes without
            // saving.
            if (result == MessageBoxResult.Yes)
                Save();
            return true;
        }

        #endregion

        private void Save()
        {
            PowerProfileEditorViewModel.Save();
            // HasChanges is checked after Save, so DocumentSaved fires only when the view model
            // cleared its flag.
            if (!PowerProfileEditorViewModel.HasChanges && DocumentSaved != null)
                DocumentSaved(this);
        }

        private void OnCanExecuteSave(object sender, CanExecuteRoutedEventArgs e)
        {
            // Save is offered only while the view model has changes; Handled stops the routed
            // command from being passed further.
            e.CanExecute = PowerProfileEditorViewModel.HasChanges;
            e.Handled = true;
        }

        private void OnExecuteSave(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            Save();
        }
    }
}
