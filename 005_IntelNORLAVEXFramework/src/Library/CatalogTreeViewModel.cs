/*
 * Builds the catalog and file levels of a library tree: a catalog node creates, in its
 * constructor, one child node for each file source the catalog enumerates, passing itself as the
 * child's parent. Both node types read Name from the wrapped model on every access.
 */
using Intel.NORLAVEX.Common.ViewModels;
using Intel.NORLAVEX.Common.Models;
namespace Intel.NORLAVEX.Framework.Library
{
    public class CatalogTreeViewModel : ItemTreeViewModel
    {
        public ILibraryCatalog Catalog
        {
            get; protected set;
        }
        public CatalogTreeViewModel(ILibraryCatalog c,LibraryTreeViewModel parentLibrary):base(parentLibrary)
        {
            Catalog = c;
            foreach (FileSource item in Catalog)
            {
                // Children are built once, from the catalog's contents at construction.
                Children.Add(new FileSourceTreeViewModel(item, this));
            }
        }
        public string Name
        {
            get
            {
                return Catalog.Name;
            }
        }
    }
    public class FileSourceTreeViewModel : ItemTreeViewModel
    {
        public FileSource Item
        {
            get;
            protected set;
        }
        public FileSourceTreeViewModel(FileSource i,CatalogTreeViewModel parentCatalog):base(parentCatalog)
        {
            Item = i;
        }
        public string Name
        {
            get
            {
                return Item.Name;
            }
        }
    }
}
