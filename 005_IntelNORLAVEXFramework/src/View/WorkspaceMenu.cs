/*
 * Fills a WPF context menu from entries that PrepareMenu subscribers add, region by region, to a
 * shared PrepareWorkspaceMenuArgs. BuildMenu passes every region to BuildSubMenu, which takes only
 * the regions set in its mask. Each call rebuilds the menu from scratch and groups the entries by
 * region, in enum order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

using Intel.NORLAVEX.Framework.DocumentModel;

namespace Intel.NORLAVEX.Framework.View
{
    /// <summary>
    /// Builds the workspace context menu: PrepareMenu handlers add entries per region, which are
    /// laid out in region order with separators between regions. ADD entries go under "New".
    /// </summary>
    public class WorkspaceMenu : IWorkspaceMenu
    {
        public event PrepareWorkspaceMenuHandler PrepareMenu;

        public void BuildMenu(ContextMenu menu, IEnumerable<IWorkspaceItem> selected)
        {
            // Ors every enum value into one mask, so the region check in BuildSubMenu lets each
            // region through.
            WorkspaceMenuRegions all = 0;
            foreach (WorkspaceMenuRegions region in Enum.GetValues(typeof(WorkspaceMenuRegions)))
            {
                all |= region;
            }

            BuildSubMenu(menu, all, selected);
        }

        public void BuildSubMenu(ContextMenu menu, WorkspaceMenuRegions region, IEnumerable<IWorkspaceItem> selected)
        {
            // Cleared first, so a rebuild does not keep the entries built for the previous
            // selection.
            menu.Items.Clear();

            var args = new PrepareWorkspaceMenuArgs(selected);
            if (PrepareMenu != null)
            {
                // Every subscriber fills the same args once per build. With no subscribers, no
                // region has entries and the menu stays empty.
                PrepareMenu(args);
            }

            foreach (WorkspaceMenuRegions part in Enum.GetValues(typeof(WorkspaceMenuRegions)))
            {
                if ((region & part) == 0)
                    continue;

                var items = args.GetMenu(part).ToList();
                if (items.Count == 0)
                    continue;

                // A separator goes only between two non-empty regions, never before the first or
                // after the last.
                if (menu.Items.Count > 0)
                {
                    menu.Items.Add(new Separator());
                }

                if (part == WorkspaceMenuRegions.ADD)
                {
                    var add = new MenuItem() { Header = "New" };
                    items.ForEach(x => add.Items.Add(x));
                    menu.Items.Add(add);
                }
                else
                {
                    items.ForEach(x => menu.Items.Add(x));
                }
            }
        }
    }
}
