/*
 * Keeps the set of user libraries, exporting each as an ILibrary into a MEF composition container
 * and mirroring the set into app settings. Every library is paired with the ComposablePart its
 * export created, so removal takes out exactly that part. Changes are gathered in a
 * CompositionBatch and composed together. The add, remove and multi-change methods then rewrite
 * the saved list from the current keys, while restoring from settings does not write them back.
 * New libraries get the catalog sources imported under the "User" contract and are refreshed
 * before being returned.
 */
using Intel.NORLAVEX.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;

namespace Intel.NORLAVEX.Framework.Library
{
    [Export(typeof(ILibraryManager))]
    public class LibraryManager : ILibraryManager
    {
        private CompositionContainer _Container;

        [Import]
        public CompositionContainer Container
        {
            get { return _Container; }
            set { _Container = value; }
        }

        [ImportMany("User")]
        public IEnumerable<ILibraryCatalogSource> UserCatalogSources
        {
            get;
            set;
        }

        /// <summary>
        /// Keys are the live library set, and values are the parts RemovePart needs; Add throws on
        /// a key equal to one already present.
        /// </summary>
        private Dictionary<ILibrary, ComposablePart> _Libraries = new Dictionary<ILibrary, ComposablePart>();

        public IEnumerable<ILibrary> Libraries
        {
            get { return _Libraries.Keys; }
        }

        public void RestoreLibrariesFromSettings()
        {
            CompositionBatch batch = new CompositionBatch();
            foreach (LibraryInfo lib in FrameworkAppSettings.Instance.Libraries)
            {
                ILibrary NewLibrary = CreateUserLibrary(lib);
                ComposablePart NewPart = batch.AddExportedValue<ILibrary>(NewLibrary);
                _Libraries.Add(NewLibrary, NewPart);
            }
            Container.Compose(batch);
        }


        public void AddLibrary(ILibrary NewLibrary)
        {
            // If an equal library is already registered, the call does nothing.
            if(!Libraries.Any(lib => lib.Equals(NewLibrary)))
            {
                CompositionBatch batch = new CompositionBatch();
                ComposablePart NewPart = batch.AddExportedValue<ILibrary>(NewLibrary);
                // The part is composed before it is recorded, so if Compose throws, the map and
                // settings are unchanged.
                Container.Compose(batch);
                _Libraries.Add(NewLibrary, NewPart);
                UpdateAppSettings(_Libraries.Keys);
            }
        }

        /// <summary>
        /// Adds and removals go into one batch and one Compose call. LibrariesToAdd must not be
        /// null, adds are not checked for duplicates, and removals of unknown libraries are
        /// skipped.
        /// </summary>
        public void MultipleChanges(IEnumerable<ILibrary> LibrariesToAdd, IEnumerable<ILibrary> LibrariesToRemove = null)
        {
            CompositionBatch batch = new CompositionBatch();
            foreach (ILibrary lib in LibrariesToAdd)
            {
                ComposablePart NewPart = batch.AddExportedValue<ILibrary>(lib);
                _Libraries.Add(lib, NewPart);
            }
            if (LibrariesToRemove != null)
            {
                ComposablePart RemovedLib;
                foreach (ILibrary lib in LibrariesToRemove)
                {
                    if (_Libraries.TryGetValue(lib, out RemovedLib))
                    {
                        batch.RemovePart(RemovedLib);
                        _Libraries.Remove(lib);
                    }

                }
            }
            Container.Compose(batch);
            UpdateAppSettings(_Libraries.Keys);
        }

        /// <summary>
        /// An unknown library is ignored.
        /// </summary>
        public void RemoveLibrary(ILibrary Library)
        {
            CompositionBatch batch = new CompositionBatch();
            ComposablePart LibToRemove;
            if(_Libraries.TryGetValue(Library,out LibToRemove))
            {
                batch.RemovePart(LibToRemove);
                Container.Compose(batch);
                _Libraries.Remove(Library);
                UpdateAppSettings(_Libraries.Keys);
            }            
        }

        /// <summary>
        /// The library is created and refreshed but not registered; callers register it through the
        /// batch methods.
        /// </summary>
        public ILibrary CreateUserLibrary(string Name, string Directory)
        {
            ILibrary NewLibrary = new LibraryBase(Name, Directory);
            (NewLibrary as LibraryBase).CatalogSources = UserCatalogSources;
            (NewLibrary as LibraryBase).Refresh();
            return NewLibrary;
        }
        public ILibrary CreateUserLibrary(LibraryInfo Library)
        {
            return CreateUserLibrary(Library.Name, Library.Directory);
        }



        private static LibraryInfo CreateLibrarySetting(ILibrary Library)
        {
            return new LibraryInfo(Library.Name, Library.Directory);
        }

        /// <summary>
        /// Replaces the whole saved list with name/directory pairs, in the order the dictionary
        /// enumerates its keys.
        /// </summary>
        private void UpdateAppSettings(IEnumerable<ILibrary> libs)
        {
            FrameworkAppSettings.Instance.Libraries = (from lib in libs select new LibraryInfo(lib.Name, lib.Directory)).ToList();
        }
    }
}
