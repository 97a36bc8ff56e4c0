using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using Intel.NORLAVEX.Common.Interfaces;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.Common.Views;
using Intel.NORLAVEX.Framework;
using Intel.NORLAVEX.TTC.ViewModels.ThermalManagement.DPTF;

using MessageBox = System.Windows.MessageBox;

namespace Intel.NORLAVEX.TTC.Views.ThermalManagement.DPTF
{
    /// <summary>
    /// Interaction logic for DPTFPolicyView.xaml
    /// </summary>
    public partial class DPTFPolicyView : IEditor, ISavableElement, INotifyPropertyChanged
    {
        /// <summary>
        /// Fires when a document has been successfully saved.
        /// </summary>
        public event DocumentSavedHandler DocumentSaved;

        /// <summary>
        /// Fires when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the path to the document.
        /// </summary>
        public string DocumentPath
        {
            // The path lives on the view model. This throws if DataContext is not a
            // DPTFPolicyViewModel, because ViewModel is then null.
            get
            {
                return ViewModel.FileName;
            }
            set
            {
                ViewModel.FileName = value;
            }
        }

        /// <summary>
        /// Gets the save comand.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return ViewModel.SaveCommand;
            }
        }

        /// <summary>
        /// Checks if element can close.
        /// </summary>
        /// <returns>Allow user to choose inside to save or not. If user choose save, will call save
        /// action.</returns>
        public bool CanClose()
        {
            // With no changes the view closes without a prompt. Cancel keeps it open. No closes it
            // and discards the edits. Yes saves first, and closes only if the save cleared
            // HasChanges.
            bool result = true;
            if (ViewModel.HasChanges)
            {
                result = false;
                // Only the file name part of the path goes into the prompt.
                var ans = MessageBox.Show("Thermal management policy " + System.IO.Path.GetFileName(ViewModel.FileName)
                    + " was modified.\nSave changes?", "Save Thermal Management Policy", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (ans != MessageBoxResult.Cancel)
                {
                    result = true;
                    if (ans == MessageBoxResult.Yes)
                    {
                        //Save the policy, this could lead to CanClose to return false
                        ViewModel.SaveCommand.Execute(null);

                        //Check if the saving was cancelled
                        if (ViewModel.HasChanges)
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// This is null whenever DataContext is not a DPTFPolicyViewModel.
        /// </summary>
        public ViewModels.ThermalManagement.DPTF.DPTFPolicyViewModel ViewModel
        {
            get
            {
                return DataContext as ViewModels.ThermalManagement.DPTF.DPTFPolicyViewModel;
            }
        }

        public DPTFPolicyView(ViewModels.ThermalManagement.DPTF.DPTFPolicyViewModel viewmodel)
        {
            // DataContext is set before InitializeComponent so that bindings created while the
            // XAML loads find the view model straight away.
            DataContext = viewmodel;
            InitializeComponent();
        }

        private void OnCanExecuteSave(object sender, CanExecuteRoutedEventArgs e)
        {
            // Save is enabled exactly when the view model's command allows it. Handled keeps outer
            // bindings from deciding instead.
            e.CanExecute = ViewModel.SaveCommand.CanExecute(null);
            e.Handled = true;
        }

        private void OnSaveExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            ViewModel.SaveCommand.Execute(null);
        }

        private void OnSaveAsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                Title = "Save Thermal Management Policy As",
                Filter = "Thermal Management Policies|*." + Intel.NORLAVEX.Common.ConfigSettings.ThermalManagementPolicyFileExtension,
                FileName = System.IO.Path.GetFileName(ViewModel.FileName ?? "")
            };
            if (dialog.ShowDialog() != true)
                return;

            DocumentPath = dialog.FileName;
            ViewModel.Save();
        }
    }
}
