/*
 * Stages library edits from the libraries dialog and applies them to the manager in one step.
 * _Libraries is a working copy of the manager's set that backs the tree, while _LibrariesToAdd and
 * _LibrariesToRemove hold the net changes. Each edit first cancels a pending opposite change for
 * the same library. Commit passes both lists to MultipleChanges and clears them. Rename works as a
 * replace: a new library with the new name and the same directory takes the old one's place.
 */
using Intel.NORLAVEX.Common;
using Intel.NORLAVEX.Common.Controls;
using Intel.NORLAVEX.Framework.Library;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Forms = System.Windows.Forms;


namespace Intel.NORLAVEX.Framework.ViewModel
{
    public class LibrariesManagerViewModel
    {
        public LibrariesTreeViewModel LibrariesTreeViewModel
        {
            get;
            private set;
        }
        private ILibraryManager _LibraryManager;
        private HashSet<ILibrary> _Libraries;
        public LibrariesManagerViewModel(ILibraryManager Manager)
        {
            _LibraryManager = Manager;
            // The HashSet compares libraries by their Equals and GetHashCode, so Add and Remove
            // below report whether the working set really changed.
            _Libraries = new HashSet<ILibrary>(Manager.Libraries);
            // The commands are always enabled; the remove and rename handlers check for a
            // selection themselves.
            AddLibraryCommand = new DelegateCommand(DoAddLibrary, () => { return true; });
            DeleteLibraryCommand = new DelegateCommand(DoRemoveLibrary, () => { return true; });
            RenameLibraryCommand = new DelegateCommand(DoRenameLibrary, ()=>{return true;});
            LibrariesTreeViewModel = new LibrariesTreeViewModel(_Libraries);
        }
        private List<ILibrary> _LibrariesToRemove = new List<ILibrary>();
        private List<ILibrary> _LibrariesToAdd = new List<ILibrary>();
        /// <summary>
        /// If MultipleChanges throws, the staged lists are not cleared.
        /// </summary>
        public void Commit()
        {
            _LibraryManager.MultipleChanges(_LibrariesToAdd, _LibrariesToRemove);
            _LibrariesToAdd.Clear();
            _LibrariesToRemove.Clear();
        }

        public ICommand AddLibraryCommand
        {
            private set;
            get;
        }
        public ICommand DeleteLibraryCommand
        {
            private set;
            get;
        }

        public ICommand RenameLibraryCommand
        {
            private set;
            get;
        }
        public bool CanRemoveLibrary
        {
            get
            {
                return LibrariesTreeViewModel.SelectedLibrary != null;
            }
        }

        private void DoRemoveLibrary()
        {
            if (LibrariesTreeViewModel.SelectedLibrary == null)
                return;

            ILibrary LibraryToRemove = LibrariesTreeViewModel.SelectedLibrary.Library;
            if (!_Libraries.Remove(LibraryToRemove))
                return;

            // Removing a library added in this session drops the pending add instead of staging a
            // removal, so adding X and then removing X leaves both lists empty.
            if (_LibrariesToAdd.Any(lib => lib.Equals(LibraryToRemove)))
                _LibrariesToAdd.Remove(LibraryToRemove);
            else
                _LibrariesToRemove.Add(LibraryToRemove);

            LibrariesTreeViewModel.Libraries.Remove(LibrariesTreeViewModel.SelectedLibrary);
        }
        private void DoAddLibrary()
        {
            Forms.FolderBrowserDialog dialog = new Forms.FolderBrowserDialog();
            Forms.DialogResult result = dialog.ShowDialog();
            if (result != Forms.DialogResult.OK)
                return;
            // The folder's last segment becomes the name; for example, C:\data\libs gives "libs".
            ILibrary NewLib = _LibraryManager.CreateUserLibrary(
                new DirectoryInfo(dialog.SelectedPath).Name,
                dialog.SelectedPath);

            // A library equal to one already in the working set is dropped silently.
            if (!_Libraries.Add(NewLib))
                return;

            // Re-adding a library removed in this session cancels the pending removal instead of
            // staging an add.
            if (_LibrariesToRemove.Any(lib => lib.Equals(NewLib)))
                _LibrariesToRemove.Remove(NewLib);
            else
                _LibrariesToAdd.Add(NewLib);
            LibrariesTreeViewModel.AddLibrary(NewLib);
        }
        private void DoRenameLibrary()
        {
            if (LibrariesTreeViewModel.SelectedLibrary == null)
                return;
            // Each retry builds a new dialog prefilled with the current name, not the rejected
            // input. Closing it any way other than OK ends the rename.
            while (true)
            {
                SingleInputDlg dlg = new SingleInputDlg
                {
                    Title = "Rename Library",
                    Label = "New name:",
                    Text = LibrariesTreeViewModel.SelectedLibrary.Name,
                    Image =
                        new BitmapImage(
                            new Uri(
                                "/Common;component/Images/48x48/edit-rename.png",
                                UriKind.Relative)),
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                bool? ret = dlg.ShowDialog();
                if (!ret.HasValue || !ret.Value)
                    break;
                string newname = dlg.Text.Trim();
                if (string.IsNullOrEmpty(newname) || newname.Intersect(Path.GetInvalidFileNameChars()).Any())
                {
                    MessageBox.Show("Please enter valid name", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    continue;
                }
                string LibDir = LibrariesTreeViewModel.SelectedLibrary.Directory;
                // A name counts as taken only if a library has both that name and the same
                // directory. So entering the current name unchanged is rejected, while the same
                // name in another directory is allowed.
                if (_Libraries.Any(lib => lib.Name == newname && lib.Directory == LibDir))
                {
                    MessageBox.Show("Please enter a different name, this name already used ", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    continue;
                }

                // If creating or swapping throws, the message is shown and the loop ends without a
                // retry.
                try
                {
                    ILibrary NewLibrary = _LibraryManager.CreateUserLibrary(newname, LibDir);
                    ILibrary OldLibrary = LibrariesTreeViewModel.SelectedLibrary.Library;
                    ReplaceLibrary(NewLibrary, OldLibrary);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                break;
            }
        }

        /// <summary>
        /// Stages the swap with the same cancel-out rules as remove and add; for example, renaming
        /// a library added this session only replaces it in _LibrariesToAdd.
        /// </summary>
        private void ReplaceLibrary(ILibrary NewLibrary, ILibrary OldLibrary)
        {
            if (_LibrariesToAdd.Any(lib => lib.Equals(OldLibrary)))
                _LibrariesToAdd.Remove(OldLibrary);
            else
                _LibrariesToRemove.Add(OldLibrary);

            _Libraries.Remove(OldLibrary);

            if (_LibrariesToRemove.Any(lib => lib.Equals(NewLibrary)))
                _LibrariesToRemove.Remove(NewLibrary);
            else
                _LibrariesToAdd.Add(NewLibrary);

            _Libraries.Add(NewLibrary);

            // The index is read before RemoveAt so that AddLibraryAt puts the new node in the same
            // slot, keeping the tree order.
            int index = LibrariesTreeViewModel.Libraries.IndexOf(LibrariesTreeViewModel.SelectedLibrary);
            LibrariesTreeViewModel.Libraries.RemoveAt(index);
            LibrariesTreeViewModel.AddLibraryAt(index, NewLibrary);
        }
    }
}
