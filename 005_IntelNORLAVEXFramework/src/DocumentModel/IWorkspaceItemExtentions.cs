namespace Intel.NORLAVEX.Framework.DocumentModel
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Linq;

    using Intel.NORLAVEX.Common.Utilities;
    using Intel.NORLAVEX.Common.Models;
    using Intel.NORLAVEX.Framework.Library;

    public static class IWorkspaceItemExtentions
    {
        /// <summary>
        /// Sets the specified attributes on the item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="attr">The attribute to be set.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetAttributes(this IWorkspaceItem item, IWorkspaceItemAttributes attr)
        {
            // Attributes behave as bit flags: set ORs bits in, clear masks them out, and
            // HasAttribute is true if any requested bit is set.
            item.Attributes |= attr;
        }

        /// <summary>
        /// Clears the specified attributes from the item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="attr">The attribute to be cleared.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ClearAttributes(this IWorkspaceItem item, IWorkspaceItemAttributes attr)
        {
            item.Attributes &= ~attr;
        }

        /// <summary>
        /// Determines whether the specified item has the attribute.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="attr">The attribute.</param>
        /// <returns>True or False</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasAttribute(this IWorkspaceItem item, IWorkspaceItemAttributes attr)
        {
            return (item.Attributes & attr) != 0;
        }

        /// <summary>
        /// Returns a parent item in a tree hierarchy.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="item">The item.</param>
        /// <returns>Instance of T or NULL if ownder of T is not found.</returns>
        public static T Owner<T>(this IWorkspaceItem item, bool start_at_item = false) where T : class
        {
            // By default the item itself is excluded, so an item of type T finds its nearest
            // ancestor, not itself.
            if (!start_at_item)
            {
                if (item.Parent == null)
                {
                    return null;
                }

                item = item.Parent;
            }

            while (item != null)
            {
                    var test = item as T;
                    if (test != null)
                        return (T)test;
                    item = item.Parent;
            }

            return null;
        }

        public static string GetRelativePath<T>(this IWorkspaceItem item, string path) where T : class
        {
            var owner = item.Owner<T>() as IFolder;
            // Without an owner or base directory the path is returned unchanged.
            if (owner != null && !string.IsNullOrEmpty(owner.BaseDirectory))
            {
                path = Intel.NORLAVEX.Common.Utilities.FileUtilities.GetRelativePath(path, owner.BaseDirectory);
            }

            return path;
        }

        public static string GetFullPath<T>(this IWorkspaceItem item, string path) where T: class
        {
            // Null or empty paths are returned as given rather than resolving to the base
            // directory.
            if (string.IsNullOrEmpty(path)) return path;

            var owner = item.Owner<T>() as IFolder;
            if (owner != null && !string.IsNullOrEmpty(owner.BaseDirectory))
            {
                path = System.IO.Path.Combine(owner.BaseDirectory, path);
            }

            return path;
        }

        public static string FormatRelativePath<T>(this IWorkspaceItem item, FileSource path) where T : class
        {
            var owner = item.Owner<T>() as IFolder;
            // With no owner an empty base directory is passed to the resolver.
            var basedir = owner == null ? "" : owner.BaseDirectory;
            return LibraryPathResolver.Format(path, basedir);
        }

        public static FileSource ParseRelativePath<T>(this IWorkspaceItem item, string path) where T : class
        {
            var owner = item.Owner<T>() as IFolder;
            var basedir = owner == null ? "" : owner.BaseDirectory;
            return LibraryPathResolver.Parse(path, basedir);
        }

        // similar to VisitSubtree, but it returns a VisitStatus, that controls the flow of visiting
        public static void VisitSubtreeExt(this IWorkspaceItem item, Func<IWorkspaceItem, VisitStatus> action)
        {
            // Breadth-first: a folder's direct children are all visited before any grandchildren.
            var work_items = new Queue<IWorkspaceItem>();
            work_items.Enqueue(item);

            while (work_items.Count > 0)
            {
                var next_item = work_items.Dequeue();
                var visit_status = action(next_item);
                // STOP ends the walk immediately, leaving queued siblings unvisited.
                if (visit_status == VisitStatus.STOP) return; // stop traversing the tree
                // SKIP still keeps the rest of the queue; only this item's children are left out.
                if (visit_status == VisitStatus.SKIP) { continue; } // skip children, no need to check if it's a folder
                var next_as_folder = next_item as IFolder;
                if (next_as_folder != null)
                {
                    foreach (IWorkspaceItem cur in next_as_folder.Children)
                    {
                        work_items.Enqueue(cur);
                    }
                }
            }
        }

        public static void VisitSubtree(this IWorkspaceItem item, Action<IWorkspaceItem> action)
        {
            // Always continues, so every item in the subtree is visited.
            item.VisitSubtreeExt((i) => { action(i);
                return VisitStatus.CONTINUE; });
        }
    }
}
