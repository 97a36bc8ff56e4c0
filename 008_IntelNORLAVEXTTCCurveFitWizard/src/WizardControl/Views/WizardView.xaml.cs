using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Intel.NORLAVEX.TTC.CurveFitWizard.WizardControl.Views
{
    /// <summary>
    /// Shows a WizardViewModel: the step list, the current step's view (a new instance of its
    /// ViewType, with the step view model as DataContext) and the navigation buttons.
    /// </summary>
    public partial class WizardView : UserControl
    {
        // Kept in a field because CommandManager holds RequerySuggested handlers weakly.
        private readonly EventHandler _requerySuggested;

        public WizardView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
            _requerySuggested = (sender, e) => RequeryCommands();
            CommandManager.RequerySuggested += _requerySuggested;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldWizard = e.OldValue as INotifyPropertyChanged;
            if (oldWizard != null)
                oldWizard.PropertyChanged -= OnWizardPropertyChanged;
            var newWizard = e.NewValue as INotifyPropertyChanged;
            if (newWizard != null)
                newWizard.PropertyChanged += OnWizardPropertyChanged;
            ShowCurrentStep();
        }

        private void OnWizardPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentStep")
                ShowCurrentStep();
        }

        private void ShowCurrentStep()
        {
            object step = DataContext == null ? null : DataContext.GetType().GetProperty("CurrentStep").GetValue(DataContext, null);
            if (step == null)
            {
                StepHost.Content = null;
                return;
            }
            var view = (FrameworkElement)Activator.CreateInstance((Type)step.GetType().GetProperty("ViewType").GetValue(step, null));
            view.DataContext = step.GetType().GetProperty("ViewModel").GetValue(step, null);
            StepHost.Content = view;
            RequeryCommands();
        }

        /// <summary>
        /// The wizard's commands tell a change of their state only when asked, so they are asked
        /// whenever WPF suggests a requery (input, or a step's InvalidateRequerySuggested).
        /// </summary>
        private void RequeryCommands()
        {
            foreach (Button button in new[] { PreviousButton, NextButton, FinishButton, CancelButton })
            {
                if (button.Command != null)
                    button.Command.CanExecute(null);
            }
        }
    }
}
