/*
 * Binds an estimation's SettingsModel to the page and fills the method and filter boxes from fixed
 * tables. The three multi-select lists can't be bound, so OnModelPropertyChanged pushes model
 * values into them through Fill, and OnListSelectionChanged writes the user's selections back. The
 * shared mSyncing flag keeps those two paths from feeding each other. Saving runs the model's
 * SaveCommand and then raises DocumentSaved, and CanClose offers to save pending changes.
 */
using Intel.NORLAVEX.Common.Interfaces;
using Intel.NORLAVEX.Framework;
using Intel.NORLAVEX.PTherm.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Intel.NORLAVEX.PTherm
{
    /// <summary>
    /// Settings page of a virtual sensor estimation over its SettingsModel: input mode and folder,
    /// columns, hotspots and sensors, methods, filters and periods. Run checks and starts the
    /// estimation; Save writes the settings file.
    /// </summary>
    public partial class SettingsView : UserControl, IEditor, ISavableElement, IClosableElement, INotifyPropertyChanged
    {
        /// <summary>
        /// Set while Fill rewrites a list, so the selection events this causes are not taken as
        /// user edits.
        /// </summary>
        private bool mSyncing;

        public SettingsView(SettingsModel model)
        {
            Model = model;
            InitializeComponent();

            // Each table maps an enum value to its label. The skin and ambient boxes share the
            // same table instance.
            var methods = new Dictionary<SolutionMethod, string>() { { SolutionMethod.SINGLE, "Single sensor" }, { SolutionMethod.MULTIPLE, "Multiple sensors" } };
            var filters = Enum.GetValues(typeof(FilterType)).Cast<FilterType>().ToDictionary(f => f, f => Engine.Filter2String(f, true));
            SkinMethodBox.ItemsSource = methods;
            AmbMethodBox.ItemsSource = methods;
            SkinFilterBox.ItemsSource = filters;
            AmbFilterBox.ItemsSource = filters;
            DataContext = model;

            Model.PropertyChanged += OnModelPropertyChanged;
            // A null property name fills all three lists once at start.
            OnModelPropertyChanged(Model, new PropertyChangedEventArgs(null));
        }

        public SettingsModel Model { get; private set; }

        public ITaskManager TaskMgr { get; set; }

        /// <summary>
        /// The hotspot and sensor lists are multiple selections, which WPF cannot bind, so they
        /// follow the model here.
        /// </summary>
        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string name = e.PropertyName;
            if (name == null || name == "HotspotsAll" || name == "Hotspots") Fill(HotspotsList, Model.HotspotsAll, Model.Hotspots);
            if (name == null || name == "SkinSensorsAll" || name == "SkinSensors") Fill(SkinSensorsList, Model.SkinSensorsAll, Model.SkinSensors);
            if (name == null || name == "AmbSensorsAll" || name == "AmbSensors") Fill(AmbSensorsList, Model.AmbSensorsAll, Model.AmbSensors);
        }

        private void Fill(ListBox list, List<string> all, List<string> selected)
        {
            mSyncing = true;
            list.ItemsSource = all;
            // Model entries that are not in the full list are not selected here. Because mSyncing
            // is set, the model's own list is left as it is.
            list.SelectedItems.Clear();
            foreach (var item in selected.Where(all.Contains))
            {
                list.SelectedItems.Add(item);
            }
            mSyncing = false;
        }

        private void OnListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (mSyncing)
            {
                return;
            }

            var list = (ListBox)sender;
            // The selection is taken in list order, not in the order the user clicked.
            var selected = list.Items.Cast<string>().Where(x => list.SelectedItems.Contains(x)).ToList();
            // Any list other than the hotspot and skin lists is taken to be the ambient list.
            if (list == HotspotsList) Model.Hotspots = selected;
            else if (list == SkinSensorsList) Model.SkinSensors = selected;
            else Model.AmbSensors = selected;
        }

        private void OnBrowse(object sender, RoutedEventArgs e)
        {
            // Starts at the current folder, or at an empty path when none is set. The model
            // changes only on OK.
            var dialog = new System.Windows.Forms.FolderBrowserDialog() { SelectedPath = Model.InputDir ?? "" };
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Model.InputDir = dialog.SelectedPath;
            }
        }

        private void OnRun(object sender, RoutedEventArgs e)
        {
            try
            {
                // CheckConfig throws on a bad configuration, so the estimation starts only after
                // it passes. An exception raised here is shown as a warning.
                Model.CheckConfig();
                Model.RunEstimationAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Virtual Sensor Estimation", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void OnCanExecuteSave(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            // Save is enabled only while the model has unsaved changes.
            e.CanExecute = Model.HasChanges;
        }

        private void OnExecuteSave(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            Save();
        }

        private void Save()
        {
            Model.SaveCommand.Execute(null);
            if (DocumentSaved != null)
            {
                DocumentSaved(this);
            }
        }

        #region IEditor

        public event DocumentSavedHandler DocumentSaved;

        /// <summary>
        /// The estimation folder, which holds the settings file.
        /// </summary>
        public string DocumentPath
        {
            get { return Path.GetDirectoryName(Model.FileName); }
            set
            {
                // Keeps the settings file name and moves it into the new folder: C:\a\s.xml with
                // value D:\b becomes D:\b\s.xml.
                Model.FileName = Path.Combine(value, Path.GetFileName(Model.FileName));
                OnPropertyChanged("DocumentPath");
            }
        }

        public ICommand SaveCommand
        {
            get { return Model.SaveCommand; }
        }

        public bool CanClose()
        {
            if (!Model.HasChanges)
            {
                return true;
            }

            // Yes saves and closes, No closes without saving, and Cancel keeps the editor open.
            var result = MessageBox.Show("Virtual sensor estimation settings for " + Path.GetFileName(DocumentPath) + " haven't been saved.\nSave?",
                "Question", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                Save();
            }

            return result != MessageBoxResult.Cancel;
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
