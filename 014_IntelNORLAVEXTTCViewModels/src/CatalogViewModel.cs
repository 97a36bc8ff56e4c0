using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.Framework.DocumentModel;
using Intel.NORLAVEX.Framework.Library;

namespace Intel.NORLAVEX.TTC.ViewModels
{
    /// <summary>
    /// The items of one catalog gathered from every library and, when a project is given, from the
    /// project's own items of the catalog's item type.
    /// </summary>
    public class CatalogViewModel : ObservableCollection<CatalogItemViewModel>
    {
        private readonly string _ItemTypeName;
        private readonly string _CatalogName;
        private IProject _Project;
        private ProjectLibrary _ProjectLibrary;

        public CatalogViewModel(string itemTypeName, string catalogFolderName)
        {
            _ItemTypeName = itemTypeName;
            _CatalogName = catalogFolderName;
        }

        /// <summary>
        /// The libraries whose catalog of this name is listed.
        /// </summary>
        public IEnumerable<ILibrary> Libraries { get; set; }

        /// <summary>
        /// The project whose items of the catalog's type are listed, labelled "Project".
        /// </summary>
        public IProject Project
        {
            get { return _Project; }
            set
            {
                _Project = value;
                _ProjectLibrary = null;
                var type = string.IsNullOrEmpty(_ItemTypeName) ? null : ItemType.Get(_ItemTypeName);
                if (_Project != null && type != null)
                {
                    _ProjectLibrary = new ProjectLibrary(_Project, new Dictionary<ItemType, string> { { type, _CatalogName } });
                }
            }
        }

        /// <summary>
        /// Rebuilds the list: the libraries' items first, in library order, then the project's.
        /// </summary>
        public void Refresh()
        {
            Clear();

            if (Libraries != null)
            {
                foreach (var library in Libraries)
                {
                    var catalog = library.GetCatalog(_CatalogName);
                    if (catalog == null)
                        continue;

                    foreach (var source in catalog)
                        Add(new CatalogItemViewModel(source) { Comment = library.Name });
                }
            }

            if (_ProjectLibrary != null)
            {
                _ProjectLibrary.Refresh();
                foreach (var source in _ProjectLibrary.GetCatalog(_CatalogName))
                    Add(new CatalogItemViewModel(source) { Comment = "Project" });
            }
        }

        /// <summary>
        /// Orders the items by name, numbers inside names compared by value.
        /// </summary>
        public void Sort()
        {
            var sorted = this.OrderBy(x => x.Name ?? string.Empty, new AlphaNumericComparer()).ToList();
            Clear();
            foreach (var item in sorted)
                Add(item);
        }
    }
}
