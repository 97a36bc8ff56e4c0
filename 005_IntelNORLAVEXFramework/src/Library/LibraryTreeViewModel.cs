/*
 * Top node of a library tree: it has no parent, can be selected, and on construction refreshes the
 * library and adds one catalog child per catalog. Name and ToString both give the library's name.
 */
using System.IO;
using Intel.NORLAVEX.Common.ViewModels;
using System.Windows.Threading;


namespace Intel.NORLAVEX.Framework.Library
{
    public class LibraryTreeViewModel : ItemTreeViewModel
    {
        public ILibrary Library
        {
            get;
            protected set;
        }
        public LibraryTreeViewModel(ILibrary L):base(null)
        {
            Library = L;
            // Refresh comes first so that Catalogs is read in its refreshed state.
            Library.Refresh();
            CanBeSelected = true;
            foreach (var item in Library.Catalogs)
            {
                Children.Add(new CatalogTreeViewModel(item,this));
            }
        }

        public string Name
        {
            get
            {
                return Library.Name;
            }
        }
        public string Directory
        {
            get
            {
                return Library.Directory;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
