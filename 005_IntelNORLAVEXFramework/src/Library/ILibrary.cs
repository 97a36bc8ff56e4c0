using Intel.NORLAVEX.Common.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Intel.NORLAVEX.Framework.Library
{
    /// <summary>
    /// A named set of catalogs whose files sit under Directory. Two libraries count as the same
    /// when IEquatable says so, and a manager can use that to match libraries for removal.
    /// </summary>
    public interface ILibrary : IEquatable<ILibrary> {
        /// <summary>
        /// The name of the library
        /// </summary>
        string Name { get; }
        /// <summary>
        ///	The directory that the library's files are rooted within
        /// </summary>
        string Directory { get; }
        /// <summary>
        /// The collection of catalogs contained within this library
        /// </summary>
        ObservableCollection<ILibraryCatalog> Catalogs { get; }

        /// <summary>
        /// Gets a particular catalog in the library
        /// </summary>
        /// <param name="name">The name of the catalog</param>
        /// <returns>An <c>ILibraryCatalog</c> object describing the routines in the catalog</returns>
        /// <exception cref="ArgumentException">When the specified catalog is not found</exception>
        ILibraryCatalog GetCatalog(string name);

        /// <summary>
        /// Refreshes the contents of the library's catalog by reloading or reclassifying it
        /// </summary>
        /// <remarks>
        /// All code that relies on library contents should listen for the LibraryCatalogChanged event
        /// </remarks>
        void Refresh();
        /// <summary>
        /// Refreshes the contents of the library's catalog by reloading or reclassifying it
        /// </summary>
        /// <remarks>
        /// All code that relies on library contents should listen for the LibraryCatalogChanged event
        /// </remarks>
        /// <param name="Catalog">The name of the catalog</param>
        void Refresh(string Catalog);
    }

    /// <summary>
    /// A named catalog that can be enumerated as the file sources it groups.
    /// </summary>
    public interface ILibraryCatalog : IEnumerable<FileSource> {
        string Name { get; }
    }

    /// <summary>
    /// Builds one kind of catalog for a library; CatalogName and ItemType say which catalog and
    /// which item type it yields.
    /// </summary>
    public interface ILibraryCatalogSource {
        string CatalogName { get; }
        string ItemType { get; }
        /// <summary>
        /// Takes the library name and the directory to scan, and returns a new catalog.
        /// </summary>
        ILibraryCatalog BuildCatalog(string library, string base_path);
    }
}
