/*
 * Exports a project's items into catalog subfolders of a folder or a zip file. ExportLibrary runs
 * the dialog, then ExportChildren walks the project tree and copies each item whose type matches a
 * checked catalog source; ExportToZip exports into a temporary folder and zips it. Name clashes
 * are resolved by asking the user, and any exception is shown in an error box.
 */
namespace Intel.NORLAVEX.Framework
{
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using System.Windows;
    using System;

    using Intel.NORLAVEX.Framework.DocumentModel;
    using Intel.NORLAVEX.Framework.Library;
    using Intel.NORLAVEX.Common.Utilities;

    public static class LibraryExporter
    {
        public static void ExportLibrary(IEnumerable<ILibraryCatalogSource> UserCatalogSources, IProject Project)
        {
            var sources = new ExportLibraryViewModel(UserCatalogSources);
            var export_view = new ExportLibraryView()
            {
                DataContext = sources,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            bool? ret = export_view.ShowDialog();

            // A dialog closed without confirming returns false or null; both end the export with
            // nothing written.
            if (!(ret ?? false))
            {
                return;
            }

            try
            {
                if (sources.Zip)
                {
                    // The temporary folder is deleted in finally, so it goes away whether the zip
                    // is written, an overwrite is cancelled, or copying throws.
                    var tmp_folder = new DirectoryInfo(FileUtilities.GetTmpDir());
                    try
                    {
                        ExportToZip(Project, tmp_folder, sources.Path, sources.CatalogSources);
                    }
                    finally
                    {
                        tmp_folder.Delete(true);
                    }
                }
                else
                {
                    ExportChildren(Project, sources.Path, sources.CatalogSources);
                }
            }
            catch (Exception x)
            {
                System.Windows.MessageBox.Show(x.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private static void ExportToZip(IProject Project, DirectoryInfo TmpFolder, string SelectedPath, IEnumerable<LibraryCatalogSourceExportViewModel> CatalogSources)
        {
            ExportChildren(Project, TmpFolder.FullName, CatalogSources);

            var zip_file = new FileInfo(Path.Combine(SelectedPath, Project.Name + ".zip"));
            if (zip_file.Exists)
            {
                // Cancel writes no archive; No keeps the old file and writes under a name from
                // PickNewName; Yes deletes it first, because CreateFromDirectory throws when the
                // target exists.
                var exist_ret = System.Windows.MessageBox.Show("File " + zip_file.Name + " already exists.\nOverwrite?", "Question", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (exist_ret == MessageBoxResult.Cancel)
                {
                    return;
                }
                if (exist_ret == MessageBoxResult.No)
                {
                    var new_name = Path.Combine(zip_file.Directory.FullName, FileUtilities.PickNewName(zip_file.Directory.FullName, Path.GetFileName(zip_file.Name)));
                    zip_file = new FileInfo(new_name);
                }
                else
                {
                    zip_file.Delete();
                }
            }

            System.IO.Compression.ZipFile.CreateFromDirectory(TmpFolder.FullName, zip_file.FullName);
        }

        /// <summary>
        /// Copies all child items of the tree to the corresponding location in the library.
        /// </summary>
        /// <param name="root">Pass the project as starting point.</param>
        /// <param name="lib_path">Path to export library.</param>
        private static void ExportChildren(IFolder root, string lib_path, IEnumerable<LibraryCatalogSourceExportViewModel> sources)
        {
            if (!Directory.Exists(lib_path))
            {
                Directory.CreateDirectory(lib_path);
            }

            root.VisitSubtreeExt((item) =>
            {
                if (item.ItemType == PredefinedTypes.FOLDER || item is IProject)
                    return VisitStatus.CONTINUE;

                // The item's type name must equal a checked source's ItemType; the first such
                // source decides the subfolder, so a second checked source for the same type gets
                // nothing.
                var source = sources.FirstOrDefault(catalog => catalog.IsChecked && catalog.CatalogSource.ItemType == item.ItemType.Name);
                if (source == null)
                {
                    return VisitStatus.SKIP;
                }

                // Each matching item goes under lib_path plus the source name, e.g. lib_path\Tests
                // for a source named Tests.
                IFolder catalog_folder = new Folder();
                catalog_folder.Create(Path.Combine(lib_path, source.Name));

                // Copy takes the name without extension, e.g. a for an item at ...\a.xml, while
                // the clash check uses a.xml inside the catalog folder.
                var new_name = Path.GetFileNameWithoutExtension(item.FullPath);

                // copy a single item, in case the name is duplicated, decide what to do
                var item_dest = Path.Combine(catalog_folder.BaseDirectory, Path.GetFileName(item.FullPath));
                if (File.Exists(item_dest))
                {
                    var file_exist_res = System.Windows.MessageBox.Show("File " + item_dest + " already exists.\nOverwrite?", "Question", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    // Cancel returns STOP, ending the whole walk; files already copied stay.
                    if (file_exist_res == MessageBoxResult.Cancel)  // stop copying files
                    {
                        return VisitStatus.STOP;
                    }
                    if (file_exist_res == MessageBoxResult.No)  // pick new name
                    {
                        // The replacement name from PickNewName is also stripped of its extension
                        // before Copy; Yes falls through with the original name.
                        new_name = Path.GetFileNameWithoutExtension(FileUtilities.PickNewName(Path.GetDirectoryName(item_dest), Path.GetFileName(item_dest)));
                    }
                }

                var copy = item.Copy(catalog_folder, new_name);
                // A null copy throws, ending the export through ExportLibrary's error box; in zip
                // mode no archive is created.
                if (copy == null) throw new System.Exception("Failed to copy " + item.Name);
                // Copied items are not descended into, so their children are not exported
                // separately.
                return VisitStatus.SKIP;
            });
        }
    }
}
