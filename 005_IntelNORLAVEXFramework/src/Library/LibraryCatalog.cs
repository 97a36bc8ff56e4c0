/*
 * An observable list of FileSource entries, one for each file in a single directory that matches a
 * search pattern, filled once when constructed. Each entry carries the library name, a relative
 * path of catalog folder plus file name, and the file's full path.
 */
using Intel.NORLAVEX.Common.Models;
using System.Collections.ObjectModel;
using System.IO;

namespace Intel.NORLAVEX.Framework.Library
{
    public class LibraryCatalog : ObservableCollection<FileSource> , ILibraryCatalog
    {
        protected string _Directory = null;
        protected string _Pattern = null;
        string _Library;

        public string Name { get; set; }


        public LibraryCatalog(string libname, string basedir, string pattern)
        {
            _Library = libname;
            _Directory = basedir;
            _Pattern = pattern;

            Refresh();
        }

        protected void Refresh()
        {
            DirectoryInfo dirinfo;
            FileInfo[] fileinfo = null;

            // Any failure to open or list the directory leaves the catalog empty instead of
            // throwing.
            try
            {
                dirinfo = new DirectoryInfo(_Directory);
                // GetFiles with a pattern lists only the top directory, not subfolders.
                fileinfo = dirinfo.GetFiles(_Pattern);
            }
            catch
            {
                // Don't complain here
                return;
            }

            // During construction Name is still unset, so the directory's last segment is used;
            // e.g. basedir C:\lib\shapes with file a.xml gives the relative path shapes\a.xml.
            var recpath = string.IsNullOrEmpty(Name) ? Path.GetFileName(_Directory) : Name;
            foreach (var file in fileinfo)
            {
                var src = new FileSource(_Library, Path.Combine(recpath, file.Name), file.FullName);
                Add(src);
            }
        }
    }
}
