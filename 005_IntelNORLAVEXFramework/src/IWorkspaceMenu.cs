using System.Collections.Generic;
using System.Windows.Controls;

using Intel.NORLAVEX.Framework.DocumentModel;

namespace Intel.NORLAVEX.Framework
{
    /// <summary>
    /// Raised while a context menu is being built, so handlers can add entries for the selected
    /// items.
    /// </summary>
    public delegate void PrepareWorkspaceMenuHandler(PrepareWorkspaceMenuArgs args);

    /// <summary>
    /// Sections of the workspace context menu.
    /// </summary>
    public enum WorkspaceMenuRegions
    {
        SPECIAL_ACTIONS,
        COMMON_ACTIONS,
        PROPERTIES,
        ADD
    }

    public interface IWorkspaceMenu
    {
        event PrepareWorkspaceMenuHandler PrepareMenu;

        void BuildMenu(ContextMenu menu, IEnumerable<IWorkspaceItem> selected);

        void BuildSubMenu(ContextMenu menu, WorkspaceMenuRegions region, IEnumerable<IWorkspaceItem> selected); 
    }
}
