/*
 * Describes a catalog as a subdirectory name plus file pattern and builds a LibraryCatalog for it
 * under a library's base path. The subdirectory name serves as CatalogName and as the built
 * catalog's Name, which LibraryBase.Refresh(string) matches on.
 */
using System.IO;

namespace Intel.NORLAVEX.Framework.Library
{
    public class LibraryCatalogSource : ILibraryCatalogSource
    {
        protected string _DirectoryName = null;
        protected string _Pattern;

        public string CatalogName
        {
            get
            {
                return _DirectoryName;
            }
        }

        public string ItemType { get; set; } = null;

        public LibraryCatalogSource(string dirname, string pattern)
        {
            _DirectoryName = dirname;
            _Pattern = pattern;
        }

        public ILibraryCatalog BuildCatalog(string libname, string base_path)
        {
            var name = Path.Combine(base_path, _DirectoryName);
     
            // A missing folder yields null, which LibraryBase treats as no catalog.
            if (!Directory.Exists(name))
                return null;

            var cat = new LibraryCatalog(libname, name, _Pattern);
            // Name is set after the constructor has already listed the files.
            cat.Name = _DirectoryName;

            return cat;
        }
    }
}
