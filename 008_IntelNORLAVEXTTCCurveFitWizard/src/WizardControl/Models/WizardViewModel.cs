using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Intel.NORLAVEX.Common.Commands;

namespace Intel.NORLAVEX.TTC.CurveFitWizard.WizardControl.Models
{
    /// <summary>
    /// Runs a wizard over its business object: the pages in order, the current page, and the
    /// Previous, Next, Cancel and Finish commands. Next and Finish are enabled only while the
    /// current page IsValid; Finish only on the last page.
    /// </summary>
    public class WizardViewModel<T> : INotifyPropertyChanged where T : IWizardBusinessObject, new()
    {
        private CompleteStep<T> _currentStep;

        public event PropertyChangedEventHandler PropertyChanged;

        public WizardViewModel()
        {
            BusinessObject = new T();
            Steps = new ReadOnlyCollection<CompleteStep<T>>(new List<CompleteStep<T>>());
            MovePreviousCommand = new DelegateCommand(o => MoveTo(CurrentIndex - 1), o => CurrentIndex > 0);
            MoveNextCommand = new DelegateCommand(o => MoveTo(CurrentIndex + 1),
                o => CurrentIndex >= 0 && CurrentIndex < Steps.Count - 1 && CurrentStep.ViewModel.IsValid());
            CancelCommand = new DelegateCommand(o => Cancel(), o => true);
            FinishCommand = new DelegateCommand(o => Finish(),
                o => CurrentIndex >= 0 && CurrentIndex == Steps.Count - 1 && CurrentStep.ViewModel.IsValid());
        }

        public T BusinessObject { get; private set; }

        public ReadOnlyCollection<CompleteStep<T>> Steps { get; private set; }

        public CompleteStep<T> CurrentStep
        {
            get { return _currentStep; }
            private set
            {
                if (_currentStep != value)
                {
                    _currentStep = value;
                    if (_currentStep != null)
                        _currentStep.Visited = true;
                    NotifyPropertyChanged("CurrentStep");
                }
            }
        }

        public ICommand MovePreviousCommand { get; private set; }

        public ICommand MoveNextCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public ICommand FinishCommand { get; private set; }

        private int CurrentIndex
        {
            get { return Steps.IndexOf(CurrentStep); }
        }

        /// <summary>
        /// Sets the pages, in page order, and shows the first.
        /// </summary>
        public void ProvideSteps(List<CompleteStep<T>> steps)
        {
            Steps = new ReadOnlyCollection<CompleteStep<T>>(steps);
            NotifyPropertyChanged("Steps");
            CurrentStep = Steps.Count > 0 ? Steps[0] : null;
        }

        /// <summary>
        /// Whether the wizard may be cancelled now; the current page decides.
        /// </summary>
        public bool CanCancel()
        {
            return CurrentStep == null || CurrentStep.ViewModel.CanCancel();
        }

        private void MoveTo(int index)
        {
            CurrentStep = Steps[index];
        }

        private void Cancel()
        {
            if (CanCancel())
                BusinessObject.Cancel();
        }

        private void Finish()
        {
            if (CurrentStep.ViewModel.OnFinish())
                BusinessObject.Finish();
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
