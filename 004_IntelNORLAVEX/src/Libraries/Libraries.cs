/*
 * Declares two libraries exported through MEF, Application and User, which differ only in their
 * name, their root folder and the contract name of the catalog sources MEF injects into them. The
 * Application library is rooted at the application's base directory, and the User library at a
 * folder under the user's documents.
 */
using Intel.NORLAVEX.Framework.Library;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Configuration;
using System.IO;

namespace Intel.NORLAVEX.Libraries
{
    [Export(typeof(ILibrary))]
    [Export("Application", typeof(ILibrary))]
    public class ApplicationLibrary : LibraryBase
    {
        /// <summary>
        /// MEF fills this from every catalog source exported under the Application name, and the
        /// setter passes them on to the base class's CatalogSources.
        /// </summary>
        [ImportMany("Application", typeof(ILibraryCatalogSource))]
        public IEnumerable<ILibraryCatalogSource> MyCatalogSources
        {
            get { return CatalogSources; }
            set { CatalogSources = value; }
        }

        public ApplicationLibrary()
            : base("Application", AppDomain.CurrentDomain.BaseDirectory)
        {
        }
    }

    [Export("User", typeof(ILibrary))]
    [Export(typeof(ILibrary))]
    public class UserLibrary : LibraryBase
    {
        /// <summary>
        /// This is filled only from sources exported under the User name, so the two libraries
        /// never share catalog sources.
        /// </summary>
        [ImportMany("User", typeof(ILibraryCatalogSource))]
        public IEnumerable<ILibraryCatalogSource> MyCatalogSources
        {
            get { return CatalogSources; }
            set { CatalogSources = value; }
        }

        /// <summary>
        /// The folder name comes from the ApplicationName app setting, and the built-in default
        /// name is used when that setting is missing.
        /// </summary>
        public UserLibrary()
            : base("User", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ConfigurationManager.AppSettings["ApplicationName"] ?? "Thermal Design Studio"))
        {
        }
    }
}
