/*
 * Hosts a thermal management policy document as an editor. The constructor hands a
 * ThermalPolicyEditorViewModel to the control as its DataContext, and the path, save, save-as,
 * import and close-check operations all delegate to that model. The routed Save and Save As
 * commands are forwarded to the model's commands. Whenever the DataContext changes, the view moves
 * its PropertyChanged subscription to the new model, so that a FileName change is raised again as
 * a DocumentPath change on this view.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Intel.NORLAVEX.Common.Controls;
using Intel.NORLAVEX.Common.Interfaces;
using Intel.NORLAVEX.Framework;
using Intel.NORLAVEX.TTC.CurveFitWizard;
using Intel.NORLAVEX.TTC.ViewModels.ThermalManagement;

namespace Intel.NORLAVEX.TTC.Views.ThermalManagement
{
    public partial class ThermalPolicyEditorView : UserControl, IEditor
    {
        #region Properties
        /// <summary>
        /// Registered without metadata, so the value is false until it is set.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(ThermalPolicyEditorView));
        /// <summary>
        /// Raised only from OnModelChanged, and always with the name DocumentPath.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsReadOnly  
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public event DocumentSavedHandler DocumentSaved;
        /// <summary>
        /// Reads and writes the model's FileName, so it needs a ThermalPolicyEditorViewModel in
        /// DataContext.
        /// </summary>
        public string DocumentPath
        {
            get { return ViewModel.FileName; }
            set { ViewModel.FileName = value; }
        }

        public ICommand SaveCommand
        {
            get 
            { 
                return ViewModel.SaveCommand;
            }
        }

        /// <summary>
        /// Null whenever DataContext holds any other type, because of the as cast.
        /// </summary>
        public ThermalPolicyEditorViewModel ViewModel 
        { 
            get { return (DataContext as ThermalPolicyEditorViewModel); } 
        }
        #endregion Properties

        public ThermalPolicyEditorView(ThermalPolicyEditorViewModel model)
        {
            // The model is assigned before InitializeComponent so XAML bindings find it on first
            // load. The assignment also runs OnPropertyChanged, which hooks OnModelChanged.
            DataContext = model;
            model.Owner = this;
            InitializeComponent();
        }

        /// <summary>
        /// Returns true when the document may close. An unmodified model closes at once. Otherwise
        /// the user chooses: Yes saves and closes, No closes and drops the changes, and Cancel
        /// keeps the document open.
        /// </summary>
        public bool CanClose()
        {
            if (!ViewModel.HasChanges)
            {
                return true;
            }

            // Only the file name part is shown, so a path ending in policy.xml appears as
            // policy.xml.
            var result = MessageBox.Show(
                "Thermal management policy " + System.IO.Path.GetFileName(ViewModel.FileName) + " was modified.\n" +
                "Save changes?", "Save Thermal Management Policy", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

            if (result == MessageBoxResult.Cancel)
            {
                return false;
            }

            if (result == MessageBoxResult.Yes)
            {
                ViewModel.Save();
            }
            return true;
        }

        private void OnImport(object sender, RoutedEventArgs args)
        {
            // These are kept outside the loop. After an error, the dialog reopens filled with what
            // the user last entered.
            string sensorsXml = "";
            string throttleXml = "";
            while (true)
            {
                var dlg = new ImportPolicyDlg() 
                { 
                    Owner = Window.GetWindow(this),
                    SensorsXML = sensorsXml,
                    ThrottleXML = throttleXml
                };

                // ShowDialog returns bool?, so cancelling or closing the dialog (false or null)
                // ends the import with nothing changed.
                if (dlg.ShowDialog() != true)
                {
                    return;
                }

                // Trimming makes whitespace-only entries count as empty in the checks below.
                sensorsXml = dlg.SensorsXML.Trim();
                throttleXml = dlg.ThrottleXML.Trim();

                try
                {
                    // Both the validation failures and any exception from Import are routed to the
                    // single message box in the catch.
                    if (string.IsNullOrEmpty(sensorsXml))
                    {
                        throw new Exception("Please specify sensor.xml configuration file");
                    }
                    if (string.IsNullOrEmpty(throttleXml))
                    {
                        throw new Exception("Please specify throttle.xml configuration file");
                    }

                    ViewModel.Import(sensorsXml, throttleXml);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    // On any error the dialog is shown again. The break below is reached only
                    // after Import succeeds.
                    continue;
                }
                break;
            }
        }

        #region Save Policy Handlers
        private void OnCanExecuteSave(object sender, CanExecuteRoutedEventArgs e)
        {
            // Save availability mirrors the model's SaveCommand. Handled stops the query from
            // routing on to outer handlers.
            e.CanExecute = ViewModel.SaveCommand.CanExecute(null);
            e.Handled = true;
        }

        private void OnSaveExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            ViewModel.SaveCommand.Execute(null);
        }


        private void OnSaveAsExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            args.Handled = true;
            // Forwarded the same way as Save, with no parameter.
            ViewModel.SaveAsCommand.Execute(null);
        }
        #endregion


        #region Dependency Property Changed Handlers

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // The old model is unhooked so that a replaced model no longer drives this view. On
            // the new model, remove comes before add so the handler is never attached twice.
            if (e.Property == DataContextProperty)
            {
                var oldValue = e.OldValue as ThermalPolicyEditorViewModel;
                if (oldValue != null)
                {
                    oldValue.PropertyChanged -= OnModelChanged;
                }
                var newValue = e.NewValue as ThermalPolicyEditorViewModel;
                if (newValue != null)
                {
                    newValue.PropertyChanged -= OnModelChanged;
                    newValue.PropertyChanged += OnModelChanged;
                }
            }
        }

        private void OnModelChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null property name means all properties changed, so DocumentPath is refreshed in
            // that case too.
            if (e.PropertyName == null || e.PropertyName == "FileName")
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("DocumentPath"));
                }
            }
        }
        #endregion Dependency Property Changed Handlers
    }
}
