/*
 * Searches a whole workspace for the item at a path by visiting its tree and letting each project
 * resolve the path itself.
 */
using Intel.NORLAVEX.Common.Utilities;
namespace Intel.NORLAVEX.Framework.DocumentModel
{
    public static class IWorkspaceExtensions
    {
        /// <summary>
        /// Returns null both when nothing is found and when the found item is not a T.
        /// </summary>
        public static T FindItem<T>(this IWorkspace workspace, string fullpath) where T : class
        {
            return FindItem(workspace, fullpath) as T;
        }

        /// <summary>
        ///  Find an item of type IWorkspaceItem by full path name
        /// </summary>
        public static IWorkspaceItem FindItem(this IWorkspaceItem workspace, string fullpath)
        {
            IWorkspaceItem result = null;
            workspace.VisitSubtreeExt(delegate(IWorkspaceItem item)
            {
                // Folder, virtual-folder and workspace items return CONTINUE; a project returns
                // STOP on a hit, while projects that miss and all other items return SKIP.
                if (item.ItemType == PredefinedTypes.FOLDER || item.ItemType == PredefinedTypes.FOLDER_BASE || item.ItemType == PredefinedTypes.WORKSPACE)
                {
                    return VisitStatus.CONTINUE;
                }

                IProject proj = item as IProject;
                if (proj != null)
                {
                    result = proj.FindItem(fullpath);
                    if (result != null)
                    {
                        return VisitStatus.STOP;
                    }
                }

                return VisitStatus.SKIP;
            });

            return result;
        }
    }
}
