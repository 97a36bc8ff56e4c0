using System.ComponentModel;

namespace Intel.NORLAVEX.TTC.CurveFitWizard.WizardControl.Models
{
    /// <summary>
    /// One page of a wizard over the shared business object. The wizard moves on only while the
    /// current page IsValid.
    /// </summary>
    public abstract class WizardStepViewModelBase<T> : INotifyPropertyChanged
    {
        protected WizardStepViewModelBase(T businessObject)
        {
            BusinessObject = businessObject;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public T BusinessObject { get; private set; }

        /// <summary>
        /// The page name shown in the wizard's step list.
        /// </summary>
        public abstract string DisplayName { get; }

        public abstract bool IsValid();

        /// <summary>
        /// Asked before the wizard is cancelled or its window closed while this page is shown.
        /// </summary>
        public virtual bool CanCancel()
        {
            return true;
        }

        /// <summary>
        /// Called when the user finishes the wizard on this page, before the business object is
        /// told; false keeps the wizard open.
        /// </summary>
        public virtual bool OnFinish()
        {
            return true;
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
