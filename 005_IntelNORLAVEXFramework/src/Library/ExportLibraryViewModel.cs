using System.Collections.Generic;
using System.Linq;

namespace Intel.NORLAVEX.Framework.Library
{
    /// <summary>
    /// What the export library dialog collects: the destination, the catalogs to export and
    /// whether to zip the result.
    /// </summary>
    public class ExportLibraryViewModel
    {
        public string Path { get; set; }

        public bool Zip { get; set; }

        /// <summary>
        /// One entry per catalog source, all checked at first.
        /// </summary>
        public IEnumerable<LibraryCatalogSourceExportViewModel> CatalogSources { get; private set; }

        public ExportLibraryViewModel(IEnumerable<ILibraryCatalogSource> sources)
        {
            CatalogSources = sources.Select(x => new LibraryCatalogSourceExportViewModel(x) { IsChecked = true }).ToList();
        }
    }

    /// <summary>
    /// A catalog source offered for export; Name is the catalog's folder name in the exported
    /// library.
    /// </summary>
    public class LibraryCatalogSourceExportViewModel
    {
        public ILibraryCatalogSource CatalogSource { get; private set; }

        public bool IsChecked { get; set; }

        public string Name
        {
            get { return CatalogSource.CatalogName; }
        }

        public LibraryCatalogSourceExportViewModel(ILibraryCatalogSource source)
        {
            CatalogSource = source;
        }
    }
}
