/*
 * Converts between absolute paths and library-relative FileSource references. GetLibraryItem maps
 * a full path to the library that gives the shortest relative path, or to a plain path source.
 * GetFullPath and Parse go the other way by looking up a library by name. The library list comes
 * from the service locator on each access, and a null list makes lookups fall back to the path as
 * given.
 */
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Common.Utilities;
using CommonServiceLocator;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Intel.NORLAVEX.Framework.Library
{
    public static class LibraryPathResolver
    {
        public static FileSource GetLibraryItem(string fullpath)
        {
            fullpath = Path.GetFullPath(fullpath);
            if (Libraries == null)
            {
                return new FileSource(fullpath);
            }
            FileSource selected = null;
            foreach (ILibrary l in Libraries)
            {
                string rel = FileUtilities.GetRelativePath(fullpath, l.Directory);
                // Only a relative result that differs from fullpath counts as lying inside the
                // library.
                if (rel != fullpath)
                {
                    // The shortest relative path wins. If rel were "b\f.txt" for one library and
                    // "f.txt" for another, the second is kept; on a tie, the earlier library
                    // stays.
                    if (selected == null || selected.RelativePath.Length > rel.Length)
                    {
                        selected = new FileSource(l.Name, rel, fullpath);
                    }
                }
            }
            if(selected == null)
            {
                selected = new FileSource(fullpath);
            }
            return selected;

        }
        public static string GetFullPath(string library, string relative)
        {
            if (Libraries == null)
            {
                return relative;
            }
            // Names are compared ordinally and case-sensitively; an unknown name returns the
            // relative part unchanged.
            ILibrary l = Libraries.FirstOrDefault(x => x.Name == library);
            if (l == null)
            {
                return relative;
            }
            return System.IO.Path.Combine(l.Directory, relative);
        }

        public static string Format(FileSource item, string basedir)
        {

            if (string.IsNullOrEmpty(item.Library))
            {
                return FileUtilities.GetRelativePath(item.FullPath, basedir);
            }
            return item.ToString();
        }
        public static FileSource Parse(string text, string basedir)
        {
            FileSource newitem = FileSource.Parse(text);
            if (!string.IsNullOrEmpty(newitem.Library))
            {
                newitem.FullPath = GetFullPath(newitem.Library, newitem.RelativePath);
            }
            else
            {
                // Path.Combine returns the parsed path as is when it is already rooted.
                newitem.FullPath = System.IO.Path.Combine(basedir, newitem.FullPath);
            }
            return newitem;
        }

        private static IEnumerable<ILibrary> Libraries
        {
            get
            {
                // ServiceLocator is used since may not be able to count on
                // Importing the library path resolver because this may be called early
                // on when we don't have access to the importing.
                // Asked on every use, so libraries restored or added after start are seen.
                return CommonServiceLocator.ServiceLocator.Current.GetAllInstances<ILibrary>();
            }
        }
    }
}
