using System;
using System.ComponentModel;

namespace Intel.NORLAVEX.TTC.CurveFitWizard.WizardControl.Models
{
    /// <summary>
    /// A wizard page: its view model and the type of the view the wizard builds to show it.
    /// </summary>
    public class CompleteStep<T> : INotifyPropertyChanged
    {
        private bool _visited;

        public event PropertyChangedEventHandler PropertyChanged;

        public WizardStepViewModelBase<T> ViewModel { get; set; }

        public Type ViewType { get; set; }

        /// <summary>
        /// True once the page has been shown.
        /// </summary>
        public bool Visited
        {
            get { return _visited; }
            set
            {
                if (_visited != value)
                {
                    _visited = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("Visited"));
                }
            }
        }
    }
}
