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
    /// Sections of the workspace context menu, laid out in this order. Flags, so one call can
    /// build a menu of several sections.
    /// </summary>
    [System.Flags]
    public enum WorkspaceMenuRegions
    {
        SPECIAL_ACTIONS = 0x1,
        COMMON_ACTIONS = 0x2,
        PROPERTIES = 0x4,
        ADD = 0x8
    }

    public interface IWorkspaceMenu
    {
        event PrepareWorkspaceMenuHandler PrepareMenu;

        void BuildMenu(ContextMenu menu, IEnumerable<IWorkspaceItem> selected);

        void BuildSubMenu(ContextMenu menu, WorkspaceMenuRegions region, IEnumerable<IWorkspaceItem> selected); 
    }
}
