/*
 * Wraps an IInformationElement so a UI binding can read and edit its name and value. Each setter
 * writes through to the model and raises PropertyChanged only when the new text differs from the
 * model's current value.
 */
using System.ComponentModel;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;

namespace Intel.NORLAVEX.TTC.ViewModels.PlatformEditing
{
    public class InformationElementViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Subclasses can replace the model through the protected setter, but doing so raises no
        /// PropertyChanged event.
        /// </summary>
        public IInformationElement Model 
        { 
            get; 
            protected set; 
        }

        public InformationElementViewModel(IInformationElement elem)
        {
            Model = elem;
        }

        public string ElementName 
        {
            get
            {
                return Model.ElementName;
            }
            set
            {
                // An assignment of identical text leaves the model untouched and raises no event,
                // so a binding that writes back an unchanged value causes no redundant
                // notification.
                if (value != Model.ElementName)
                {
                    Model.ElementName = value;
                    NotifyPropertyChanged("ElementName");
                }
            }
        }

        public string ElementValue
        {
            get
            {
                return Model.ElementValue;
            }
            set
            {
                if (value != Model.ElementValue)
                {
                    Model.ElementValue = value;
                    NotifyPropertyChanged("ElementValue");
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged with the given property name, and does nothing when no handler is
        /// subscribed.
        /// </summary>
        private void NotifyPropertyChanged(string p)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(p));
            }
        }
    }
}
