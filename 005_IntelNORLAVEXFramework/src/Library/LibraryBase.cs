/*
 * A named library rooted at a base directory whose catalogs are built from catalog sources.
 * Assigning CatalogSources rebuilds the whole Catalogs collection, and Refresh() does the same on
 * demand. Refresh(name) rebuilds one catalog and replaces it in place or appends it. A source that
 * returns null contributes no catalog. Equality and hashing both use Name and Directory.
 */
using Intel.NORLAVEX.Common.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Intel.NORLAVEX.Framework.Library
{
    public class LibraryBase : ILibrary
    {
        public string Name { get; set; }

        private IEnumerable<ILibraryCatalogSource> _CatalogSources = null;
        /// <summary>
        /// Base path handed to every source's BuildCatalog call.
        /// </summary>
        public string Directory { get; protected set; } = null;

        public ObservableCollection<ILibraryCatalog> Catalogs { get; protected set; } = null;

        public IEnumerable<ILibraryCatalogSource> CatalogSources
        {
            // Setting sources discards all current catalogs and rebuilds them, so assigning the
            // same sources again still rebuilds every catalog.
            set
            {
                _CatalogSources = value;
                RereadCatalogs();
            }
            get
            {
                return _CatalogSources;
            }
        }

        public LibraryBase(string name, string basepath)
        {
            Name = name;
            Directory = basepath;
            // Catalogs exists from construction on, so RereadCatalogs and Refresh can rely on it
            // being non-null.
            Catalogs = new ObservableCollection<ILibraryCatalog>();
  
        }

        public ILibraryCatalog GetCatalog(string name)
        {
            // Returns the first catalog whose name matches exactly (ordinal, case-sensitive), or
            // null when none does.
            return Catalogs.FirstOrDefault((x) => x.Name == name);
        }

        public void Refresh()
        {
            RereadCatalogs();
        }

        public void Refresh(string catalog)
        {
            // Picks the source whose CatalogName matches; with no sources or no match the call
            // returns and existing catalogs stay as they are.
            var src = (CatalogSources != null) ? (CatalogSources.FirstOrDefault((x) => (x.CatalogName == catalog))) : null;
            if (src == null) return;

            var cat = src.BuildCatalog(Name, Directory);
            // A null build leaves any existing catalog of that name untouched rather than removing
            // it.
            if (cat != null)
            {
                // Replacing by index keeps the catalog's position in the observable collection;
                // matching uses the built catalog's Name, not the requested name.
                for (int i = 0; i < Catalogs.Count; i++)
                {
                    if (Catalogs[i].Name == cat.Name)
                    {
                        Catalogs[i] = cat;
                        return;
                    }
                }

                Catalogs.Add(cat);
            }
        }

        private void RereadCatalogs()
        {
            // Clearing comes first, so with null sources the library ends up with no catalogs.
            Catalogs.Clear();
                
            if (CatalogSources == null) return;

            foreach (var cat in CatalogSources)
            {
                var catalog = cat.BuildCatalog(Name, Directory);
                if (catalog != null)
                    Catalogs.Add(catalog);
            }
        }

        public bool Equals(ILibrary other)
        {
            // Both Directory and Name must be equal by ordinal string comparison.
            return (this.Directory == other.Directory) && (this.Name == other.Name);
        }

        public override int GetHashCode()
        {
            // Multiply-add of the Name and Directory hashes, the same fields Equals compares, so
            // equal libraries hash alike.
            int hash = 17;
            hash = hash * 23 + this.Name.GetHashCode();
            hash = hash * 23 + this.Directory.GetHashCode();
            return hash;
        }
    }
}
