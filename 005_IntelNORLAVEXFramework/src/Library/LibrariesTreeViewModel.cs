using Intel.NORLAVEX.Framework;

namespace Intel.NORLAVEX.Framework.Library
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    /// <summary>
    /// View Model for visual browser module tree view
    /// </summary>
    public class LibrariesTreeViewModel : INotifyPropertyChanged
    {
        private LibraryTreeViewModel _SelectedLibrary;

        /// <summary>
        /// Gets or sets the tree view node containing the library items.
        /// </summary>
        public ObservableCollection<LibraryTreeViewModel> Libraries { get; set; }

        /// <summary>
        /// Gets the selected library tree view node variable.
        /// </summary>
        public LibraryTreeViewModel SelectedLibrary
        {
            get
            {
                return _SelectedLibrary;
            }

            // Private, so the selection changes only through the nodes' IsSelected notifications.
            private set
            {
                _SelectedLibrary = value;
                this.NotifyPropertyChanged("SelectedLibrary");
            }
        }

        /// <summary>
        /// Initializes a new instance of the LibrariesTreeViewModel class.
        /// </summary>
        /// <param name="libraries">Input parameter to list the Libraries available</param>
        public LibrariesTreeViewModel(IEnumerable<ILibrary> libraries)
        {
            this.Libraries = new ObservableCollection<LibraryTreeViewModel>();
            foreach (var library in libraries)
            {
                this.AddLibrary(library);
            }            
        }

        public void AddLibrary(ILibrary Library)
        {
            var _Library = new LibraryTreeViewModel(Library);
            // Subscribe before the node becomes visible in Libraries so its selection changes are
            // always tracked.
            _Library.PropertyChanged += this.UpdateSelectedLibrary;
            this.Libraries.Add(_Library);
        }

        /// <summary>
        /// Index must lie between 0 and Libraries.Count inclusive, otherwise Insert throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void AddLibraryAt(int Index, ILibrary Library)
        {
            var _Library = new LibraryTreeViewModel(Library);
            _Library.PropertyChanged += this.UpdateSelectedLibrary;
            this.Libraries.Insert(Index, _Library);
        }

        /// <summary>
        /// Handles PropertyChanged from every node added here, so the cast holds for all senders;
        /// other property changes are ignored.
        /// </summary>
        private void UpdateSelectedLibrary(object sender, PropertyChangedEventArgs e)
        {
            var library = (LibraryTreeViewModel)sender;
            if (e.PropertyName == "IsSelected")
            {
                if (library.IsSelected)
                {
                    this.SelectedLibrary = library;
                }
                else if (this.SelectedLibrary == library)
                {
                    this.SelectedLibrary = null;
                }
            }      
        }

        /// <summary>
        /// Property change event notification
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// To notify for change in the Properties.
        /// </summary>
        /// <param name="prop">Property name</param>
        protected void NotifyPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
    }
}
