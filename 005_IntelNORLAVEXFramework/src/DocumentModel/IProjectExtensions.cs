/*
 * Resolves an absolute path to an item inside one project: the path is made relative to the
 * project's BaseDirectory, each directory segment is matched to a Folder child, and the last
 * segment is looked up among the final folder's children.
 */
using System;
using Intel.NORLAVEX.Common.Utilities;
using System.IO;

namespace Intel.NORLAVEX.Framework.DocumentModel
{
    public static class IProjectExtensions
    {
        public static IWorkspaceItem FindItem(this IProject proj, string fullpath)
        {
            string rel_path = FileUtilities.GetRelativePath(fullpath, proj.BaseDirectory);
            // An unchanged result is taken to mean the path lies outside the project.
            if (rel_path == fullpath)
            {
                return null;
            }

            var parts = rel_path.Split(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            IFolder parentfolder = proj;
            // Example: relative path src\a.txt gives parts src and a.txt; src must match a child
            // whose FullPath ends in src and whose type is FOLDER, then a.txt is searched in it.
            // Matching uses the FullPath file name, case-sensitively, not Name.
            for(int i=0; i<parts.Length-1; i++)
            {
                string dirname = parts[i];
                Folder matched_folder = null;
                foreach(var item in parentfolder.Children)
                {
                    if (Path.GetFileName(item.FullPath) == dirname && item.ItemType == PredefinedTypes.FOLDER)
                    {
                        Folder folder = item as Folder;
                        if (folder != null)
                        {
                            matched_folder = folder;
                            break;
                        }
                    }
                }

                if (matched_folder == null)
                {
                    return null;
                } 
                
                parentfolder = matched_folder;
            }
            
            var filename = Path.GetFileName(fullpath);
            foreach(var item in parentfolder.Children)
            {   
                if (Path.GetFileName(item.FullPath) == filename)
                {
                    return item;
                }
            }

            return null;
        }
    }
}
