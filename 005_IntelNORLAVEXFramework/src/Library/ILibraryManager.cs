using System.Collections.Generic;

namespace Intel.NORLAVEX.Framework.Library
{
    /// <summary>
    /// Defines the contract for maintaining library instances within the application
    /// and communicating to all parties when changes are made
    /// </summary>
    public interface ILibraryManager {
        /// <summary>
        /// Gets an enumerable list of the libraries managed by the manager
        /// </summary>
        IEnumerable<ILibrary> Libraries { get; }
        /// <summary>
        /// Adds a new library to the manager
        /// </summary>
        /// <param name="NewLibrary">The new library to add</param>
        void AddLibrary(ILibrary NewLibrary);
        /// <summary>
        /// Removes an existing library from the manager.
        /// </summary>
        void RemoveLibrary(ILibrary Library);
        /// <summary>
        /// Refreshes the list of libraries managed by the manager.
        /// </summary>
        /// <remarks>
        /// This task reads the list of libraries that has been persisted between application sessions and
        /// adds all libraries in the list
        /// </remarks>
        void RestoreLibrariesFromSettings();
        /// <summary>
        /// Performs a transactional update, that removes a set of libraries and adds another set.
        /// </summary>
        /// <remarks>
        /// This is the most efficient way to perform bulk changes on the set of libraries as the manager won't perform any persistence
        /// or notification functions until all requested changes have been committed.
        /// </remarks>
        /// <param name="LibrariesToAdd">A collection of libraries to add</param>
        /// <param name="LibrariesToRemove">A collection of libraries to remove</param>
        void MultipleChanges(IEnumerable<ILibrary> LibrariesToAdd, IEnumerable<ILibrary> LibrariesToRemove = null);

        /// <summary>
        /// Utility method for creating a new library instance containing all the required catalogs and operations
        /// </summary>
        ILibrary CreateUserLibrary(string Name, string Directory);
    }
}
