using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Intel.NORLAVEX.Common.Commands;
using Intel.NORLAVEX.Common.Interfaces;
using Intel.NORLAVEX.Common.Views;
using Intel.NORLAVEX.Framework;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.ViewModels.PowerEnvelope;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;

namespace Intel.NORLAVEX.TTC.Views.PowerEnvelope 
{
    /// <summary>
    /// Interaction logic for PowerEnvelopeSetupView.xaml
    /// </summary>
    public partial class PowerEnvelopeSetupView : ViewBase, IEditor, ISavableElement, IClosableElement, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Upper bound for every numeric use-case field built by AddUseCaseDoubleUpDown; the lower
        /// bound there is 0.
        /// </summary>
        public const double MAXIMUM_SOURCE_POWER_VALUE = 2000.0;

        protected PowerEnvelopeSetupViewModel SetupViewModel;

        public ICommand StartPowerEnvelopeCalculationsCommand;
        
        public PowerEnvelopeSetupView(PowerEnvelopeSetupViewModel viewmodel)
        {
            // The view model is assigned before InitializeComponent so the XAML bindings resolve
            // against it as soon as they are created.
            SetupViewModel = viewmodel;
            ViewModel = SetupViewModel;
            DataContext = SetupViewModel;
            StartPowerEnvelopeCalculationsCommand = new DelegateCommand(this.DoStartPowerEnvelopeCalculations, this.CanStartPowerEnvelopeCalculations);
            SetupViewModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnViewModelPropertyChanged);
            InitializeComponent();
            // InitializeComponent must run first because BaselineUIGrid, WorkloadUIGrid and
            // SweepIntervalLabel are null until then. A null property name takes every branch of
            // the handler, building both use-case panels and the interval label once.
            OnViewModelPropertyChanged(SetupViewModel, new System.ComponentModel.PropertyChangedEventArgs(null));
        }

        /// <summary>
        /// Raised when a property of the view changes
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Any of these properties can change the per-step power shown in SweepIntervalLabel.
        /// </summary>
        static string[] _updateProps = new string[] { "SweepPowerIncrement", "SweepLowerLimit", "SweepUpperLimit", "SweepStepCount" };

        /// <summary>
        /// Handle PropertyChanged events on the ViewModel. If the selected use case was changed,
        ///  rebuild the selection UI to match.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A null property name follows the WPF convention of "all properties changed", so each
            // block also runs for it.
            if (e.PropertyName == null || e.PropertyName.Equals("BaselineUseCase"))
                this.ResetUseCaseUI(this.BaselineUIGrid, SetupViewModel.BaselineUseCase, SetupViewModel.BaselineSegment);
            if (e.PropertyName == null || e.PropertyName.Equals("WorkloadUseCase"))
                this.ResetUseCaseUI(this.WorkloadUIGrid, SetupViewModel.WorkloadUseCase, SetupViewModel.WorkloadSegment);
            if (e.PropertyName == null || _updateProps.Contains(e.PropertyName))
                this.SweepIntervalLabel.Content = (SetupViewModel.SweepStepCount > 0) ? string.Format("({0:0.###} W/step)", SetupViewModel.SweepPowerIncrement) : "";
        }

        /// <summary>
        /// Add a row to a grid, return the row number of the added row
        /// </summary>
        private int AddGridRow(Grid uiGrid)
        {
            uiGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // This is the zero-based index of the new row, so the first call on a cleared grid
            // returns 0.
            return uiGrid.RowDefinitions.Count - 1;
        }

        /// <summary>
        /// Add a TextBlock label to the grid
        /// </summary>
        private void AddLabel(Grid uiGrid, int gridRow, string text, int column, int topMargin, HorizontalAlignment alignment)
        {
            Thickness margin = new Thickness(5, topMargin, 5, 5);

            TextBlock label = new TextBlock();
            label.SetValue(TextBlock.TextProperty, text);
            label.SetValue(FrameworkElement.MarginProperty, margin);
            label.SetValue(FrameworkElement.HorizontalAlignmentProperty, alignment);
            label.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            label.SetValue(Grid.RowProperty, gridRow);
            label.SetValue(Grid.ColumnProperty, column);
            label.SetValue(Grid.ColumnSpanProperty, 1);
            uiGrid.Children.Add(label);
        }

        /// <summary>
        /// Create a caption for the input value field explaining its current setting
        /// </summary>
        private String MakeValueCaption(IUseCaseSource src)
        {
            // User-selection sources get no caption. Any mode not listed here gets "(0.0)". With
            // F4, a value of 1.5 shows "(1.5000)" and a sweep from 10 to 20 shows
            // "(10.0000-20.0000)".
            String caption = "";

            PowerProfileSourceEditMode mode = src.GetEditMode(true);

            if (mode == PowerProfileSourceEditMode.PresetValue)
                caption = string.Format("({0:F4})",src.Value);
            else if (mode == PowerProfileSourceEditMode.ValueRange)
                caption = string.Format("({0:F4}-{1:F4})", src.LowerLimit, src.UpperLimit);
            else if (mode != PowerProfileSourceEditMode.UserOptions)
                caption = "(0.0)";

            return caption;
        }

        /// <summary>
        /// Add a numeric input field row for the use case
        /// </summary>
        private int AddUseCaseDoubleUpDown(Grid uiGrid, IPowerProfileSegment segment, IUseCaseSource src)
        {
            int gridRow = AddGridRow(uiGrid);

            AddLabel(uiGrid, gridRow, src.Name, 0, 2, HorizontalAlignment.Right);
            AddLabel(uiGrid, gridRow, MakeValueCaption(src), 2, 2, HorizontalAlignment.Left);

            // Create a DoubleUpDown
            Xceed.Wpf.Toolkit.DoubleUpDown dud = new Xceed.Wpf.Toolkit.DoubleUpDown();
            // The field is limited to 0..MAXIMUM_SOURCE_POWER_VALUE, and each spinner click
            // changes it by 0.001.
            dud.Minimum = 0;
            dud.Maximum = MAXIMUM_SOURCE_POWER_VALUE;
            dud.Increment = 0.001;
            dud.SetValue(FrameworkElement.MarginProperty, new Thickness(5, 2, 5, 5));
            dud.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right);
            dud.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            dud.SetValue(Grid.RowProperty, gridRow);
            dud.SetValue(Grid.ColumnProperty, 1);
            dud.SetValue(Grid.ColumnSpanProperty, 1);
            dud.DataContext = segment;

            // Create the ValueBinding. Binds the DoubleUpDown to the value of the matching power profile source
            Binding valueBinding = new Binding("SelectedValue")
            {
                Mode = BindingMode.TwoWay,
                Source = segment.PowerProfileSources.FirstOrDefault(x => x.Name == src.Name)
            };
            // The binding is matched by name to the first segment source with that name. It does
            // not use the DataContext set above.
            dud.SetBinding(Xceed.Wpf.Toolkit.DoubleUpDown.ValueProperty, valueBinding);
  
            uiGrid.Children.Add(dud);

            return gridRow;
        }

        /// <summary>
        /// Add a selection dropdown for the use case
        /// </summary>
        private int AddUseCaseOptionMenu(Grid uiGrid, IPowerProfileSegment segment, String srcname)
        {
            // src is null when the segment has no source with this name.
            IPowerProfileSource src = segment.PowerProfileSources.FirstOrDefault(x => x.Name == srcname);
            int gridRow = AddGridRow(uiGrid);

            AddLabel(uiGrid, gridRow, srcname, 0, 5, HorizontalAlignment.Right);

            ComboBox cb = new ComboBox();
            cb.SetValue(FrameworkElement.MarginProperty, new Thickness(5, 2, 5, 5));
            cb.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right);
            cb.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            cb.SetValue(Grid.RowProperty, gridRow);
            cb.SetValue(Grid.ColumnProperty, 1);
            cb.SetValue(Grid.ColumnSpanProperty, 1);

            cb.DataContext = segment;

            Binding valueBinding = new Binding("UserOptions")
            {
                Source = src,
            };
            cb.SetBinding(ComboBox.ItemsSourceProperty, valueBinding);

            Binding selectedValueBinding = new Binding("SelectedUserOption")
            {
                Mode = BindingMode.TwoWay,
                ValidatesOnDataErrors = true,
                Source = src,
            };
            cb.SetBinding(Selector.SelectedItemProperty, selectedValueBinding);

            uiGrid.Children.Add(cb);

            // Resetting DataContext makes every DataContext-based binding in the view re-resolve.
            // The explicit-Source bindings on the new ComboBox are then pushed again, so it shows
            // the current options and selection. This runs after the ComboBox is added to the
            // grid.
            DataContext = null;
            DataContext = SetupViewModel;
            BindingExpression be0 = cb.GetBindingExpression(ComboBox.ItemsSourceProperty);
            if (be0 != null)
                be0.UpdateTarget();
            BindingExpression be = cb.GetBindingExpression(Selector.SelectedItemProperty);
            if (be != null)
                be.UpdateTarget();
            cb.Items.Refresh();

            return gridRow;
        }

        private void ResetUseCaseUI(Grid uiGrid, IPowerProfileUseCase useCase, IPowerProfileSegment segment)
        {
            // Row definitions are cleared along with the children, so rebuilt rows start again at
            // index 0.
            uiGrid.Children.Clear();
            uiGrid.RowDefinitions.Clear();

            // With no use case the panel stays empty and the "No settings required." text is not
            // shown.
            if (useCase == null) return;

            // This stays -1 when no source is in an editable mode, because sources in other modes
            // add no row.
            int last_row = -1;

            // Create data entry fields for each use case source
            foreach (IUseCaseSource uc in useCase.GetUseCaseSources())
            {
                switch (uc.GetEditMode(true))
                {
                    case PowerProfileSourceEditMode.PresetValue:
                    case PowerProfileSourceEditMode.ValueRange:
                        last_row = AddUseCaseDoubleUpDown(uiGrid, segment, uc);
                        break;


                    case PowerProfileSourceEditMode.UserOptions:
                        last_row = AddUseCaseOptionMenu(uiGrid, segment, uc.Name);
                        break;
                }
            }

            // Notify the user if there was no data entry required of them
            if (last_row < 0)
            {
                Thickness margin = new Thickness(5, 5, 5, 5);

                TextBlock label = new TextBlock();
                label.SetValue(TextBlock.TextProperty, "No settings required.");
                label.SetValue(FrameworkElement.MarginProperty, margin);
                label.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                // After the clear, this is always row 0. The label spans both input columns.
                label.SetValue(Grid.RowProperty, AddGridRow(uiGrid));
                label.SetValue(Grid.ColumnProperty, 0);
                label.SetValue(Grid.ColumnSpanProperty, 2);
                uiGrid.Children.Add(label);
            }
        }

        /// <summary>
        /// Called when a new sensor is selected form the "Add Sensor" combobox. 
        /// Adds the corresponding new threshold.
        /// </summary>
        /// <param name="sender">The ComboBox</param>
        /// <param name="e">SelectionChanged event args</param>
        private void NewSensorSelectedAtComboBox(object sender, SelectionChangedEventArgs e)
        {
            var cb = sender as ComboBox;
            if (cb == null)
                return;

            // Temporarily disable this handler while we're executing
            cb.SelectionChanged -= NewSensorSelectedAtComboBox;
            
            // An item that is not a string is passed as null.
            SetupViewModel.AddThreshold.Execute((sender as ComboBox).SelectedItem as string);
                
            // Reset the selection
            cb.SelectedIndex = -1;

            // Re-enable
            cb.SelectionChanged += NewSensorSelectedAtComboBox;
        }

        /// <summary>
        /// Update the list of shown menu items just before opening the menu.
        /// </summary>
        private void AddThresholdComboBoxOpened(object sender, EventArgs e)
        {
            // The list is rebuilt on every open so it reflects thresholds added or removed since
            // the last open.
            SetupViewModel.UpdateAvailableSensors();
            (sender as ComboBox).ItemsSource = SetupViewModel.AvailableSensors;
        }

        /// <summary>
        /// From SensorsDataGrid.  Determine whether the control for deleting a sensor is 
        /// visible (and should accept a click).
        /// </summary>
        private void RemoveThresholdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Handling the event stops the query from routing past the grid.
            e.CanExecute = true; // I know that I can always execute
            e.Handled = true;
        }

        /// <summary>
        /// From SensorsDataGrid.  Remove a Threshold from the Use Case.
        /// </summary>
        private void RemoveThresholdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Find the ThresholdViewModel that is the DataContext
            var context = (e.OriginalSource as FrameworkElement).DataContext as ThresholdViewModel;
            // A Delete raised from an element whose DataContext is not a ThresholdViewModel is
            // ignored.
            if (context == null)
                return;

            // Remove it by name
            SetupViewModel.RemoveThreshold.Execute(context.ThresholdName);
        }

        /// <summary>
        /// Prevent the DataGridRow that holds the "+" from switching into a 
        /// RowEditing state.
        /// </summary>
        private void DataGridSquelchAddRow(object sender, DataGridRowEditEndingEventArgs e)
        {
            // This cancels the end of every row edit, not only edits on the placeholder row.
            e.Cancel = true;
        }

        /// <summary>
        /// Prevent items from switching into a RowEditing state when you are
        /// on the "+" row.
        /// </summary>
        private void DataGridSquelchEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // Only the placeholder row is blocked; existing threshold rows may still begin
            // editing.
            if (e.Row.IsNewItem)
                e.Cancel = true;
        }
        #region Commands

        private bool CanStartPowerEnvelopeCalculations(object arg)
        {
            return SetupViewModel.CanCalculatePowerEnvelope() == true;
        }
        private void DoStartPowerEnvelopeCalculations(object obj)
        {
            this.SetupViewModel.CalculatePowerEnvelope();
        }

        #endregion

        #region IEditor

        /// <summary>
        /// Raised when the document is saved
        /// </summary>
        public event DocumentSavedHandler DocumentSaved;

        /// <summary>
        /// Path to editor's document
        /// </summary>
        public string DocumentPath
        {
            get {
                return Path.GetDirectoryName(SetupViewModel.FileName);
            }
            set {
                SetupViewModel.FileName = Path.Combine(value, "Settings.xml");
            }
        }
        #endregion


        #region ISavableElement

        /// <summary>
        /// Command that saves this model
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return SetupViewModel.SaveCommand;
            }
        }

        #endregion

        #region IClosableElement

        /// <summary>
        /// See if element can be closed safely(ex changes unsaved). Prompt user if need be.
        /// </summary>
        /// <returns>returns true if it is ok to close, false if not(user presses cancel)</returns>
        public bool CanClose()
        {
            if (!SetupViewModel.HasChanges)
                return true;


            // DocumentPath is a directory, so this shows its last folder name.
            MessageBoxResult result = MessageBox.Show("Power evelope analysis settings for " + Path.GetFileName(this.DocumentPath) + " haven't been saved.\nSave?", "Question", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                //save if user says so:
                SetupViewModel.SaveCommand.Execute(null);
                // Close is allowed after Execute returns; its result is not checked.
                return true;
            }
            else if (result == MessageBoxResult.No)
                return true;

            // Cancel, or dismissing the dialog, keeps the element open.
            return false;
        }
        #endregion


        private void OnCanExecuteSave(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            // Save is enabled only while the view model reports unsaved changes. Handling the
            // query keeps it from reaching outer command bindings.
            e.CanExecute = ((Intel.NORLAVEX.Common.Models.ObservableObject)this.ViewModel).HasChanges;
        }

        private void OnExecuteSave(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            // This runs the same command as SaveCommand and the "Yes" answer in CanClose.
            SetupViewModel.SaveCommand.Execute(null);
        }


    }
}
