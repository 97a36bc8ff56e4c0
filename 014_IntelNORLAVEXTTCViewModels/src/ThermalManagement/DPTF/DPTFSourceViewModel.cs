namespace Intel.NORLAVEX.TTC.ViewModels.ThermalManagement.DPTF
{
    using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement.DPTF;
    using Intel.NORLAVEX.TTC.Models.ThermalManagement.DPTF;
    using System.ComponentModel;

    /// <summary>
    /// ViewModel for the source handler
    /// </summary>
    public class DPTFSourceViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// PropertyChanged event
        /// </summary>
        private PropertyChangedEventHandler mPropertyChangedHandler;

        /// <summary>
        /// Instance of source Model
        /// </summary>
        private Source _Model;

        /// <summary>
        /// Indicates whether if the source ViewModel has changes not saved in the model
        /// </summary>
        private bool mHasChanges;

        /// <summary>
        /// Gets and Sets Model
        /// </summary>
        public Source Model
        {
            get
            {
                return _Model;
            }
            set
            {
                // This is a reference comparison. A new model raises a change with a null name,
                // which makes bindings re-read Name, MaxPower and MinPower.
                if (_Model != value)
                {
                    _Model = value;
                    NotifyPropertyChanged(null);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether if the DPTFSourceViewModel has changes that are not saved yet in the model.
        /// </summary>
        public bool HasChanges
        {
            get
            {
                return mHasChanges;
            }

            set
            {
                // Only a real change raises the notification, so setting HasChanges to true
                // repeatedly notifies once.
                if (mHasChanges != value)
                {
                    mHasChanges = value;
                    NotifyPropertyChanged("HasChanges");
                }
            }
        }
        /// <summary>
        /// Gets and sets the Name
        /// </summary>
        public string Name
        {
            get
            {
                if (Model == null)
                {
                    return null;
                }

                return Model.Name;
            }
            set
            {
                // Without a model the value is dropped. Only a value that differs from the model
                // marks HasChanges.
                if (Model != null && Model.Name != value)
                {
                    this.Model.Name = value;
                    this.NotifyPropertyChanged("Name");
                    this.HasChanges = true;
                }
            }
        }

        /// <summary>
        /// Gets and sets MaxPower
        /// </summary>
        public double MaxPower
        {
            get
            {
                if (Model == null)
                {
                    // With no model the power reads as 0, the same as a real zero power.
                    return 0;
                }

                return Model.MaxPower;
            }
            set
            {
                // The comparison is an exact double comparison, so any difference, however small,
                // counts as a change and sets HasChanges.
                if (Model != null && Model.MaxPower != value)
                {
                    this.Model.MaxPower = value;
                    this.NotifyPropertyChanged("MaxPower");
                    this.HasChanges = true;
                }
            }
        }

        /// <summary>
        /// Gets and sets MinPower
        /// </summary>
        public double MinPower
        {
            get
            {
                if (Model == null)
                {
                    // As with MaxPower, no model reads as 0.
                    return 0;
                }

                return Model.MinPower;
            }
            set
            {
                if (Model != null && Model.MinPower != value)
                {
                    this.Model.MinPower = value;
                    this.NotifyPropertyChanged("MinPower");
                    this.HasChanges = true;
                }
            }
        }

        /// <summary>
        /// Event for Notify Property Changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // The explicit accessors store subscribers in mPropertyChangedHandler, which
                // NotifyPropertyChanged invokes.
                mPropertyChangedHandler = (PropertyChangedEventHandler)System.Delegate.Combine(mPropertyChangedHandler, value);
            }
            remove
            {
                mPropertyChangedHandler = (PropertyChangedEventHandler)System.Delegate.Remove(mPropertyChangedHandler, value);
            }
        }

        /// <summary>
        /// Notifies the UI if Property Changes
        /// </summary>
        /// <param name="name">Property Name</param>
        protected void NotifyPropertyChanged(string name)
        {
            if (mPropertyChangedHandler != null)
            {
                mPropertyChangedHandler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
