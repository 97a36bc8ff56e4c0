/*
 * Base view model for one node of a bindable tree. Each node keeps its parent, an observable
 * collection of child nodes, and expanded and selected flags. Those flags raise PropertyChanged
 * only when their value actually changes. Subclasses pass the parent to the constructor and fill
 * Children.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Intel.NORLAVEX.Common.ViewModels
{
    public abstract class ItemTreeViewModel : INotifyPropertyChanged
    {
        #region Data

        private readonly ItemTreeViewModel Parent;

        bool _isExpanded;
        bool _isSelected;

        #endregion

        #region Properties

        public ObservableCollection<ItemTreeViewModel> Children { get; protected set; }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            // While CanBeSelected is false, every assignment is ignored, including one that clears
            // the flag. CanBeSelected starts false, so a node cannot be selected until a subclass
            // or caller enables it.
            set
            {
                if (!CanBeSelected)
                    return;

                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public bool CanBeSelected { get; set; }

        #endregion // Properties

        #region Constructor
        protected ItemTreeViewModel(ItemTreeViewModel parent)
        {
            Parent = parent;
            Children = new ObservableCollection<ItemTreeViewModel>();
        }

        #endregion // Constructor

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Subclasses may override this to react to changes. The name passed must match the bound
        /// property, or WPF bindings will not refresh.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
