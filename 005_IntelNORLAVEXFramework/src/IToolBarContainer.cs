/*
 * Contract for adding toolbars with an ordering priority and removing them.
 */
using System.Windows.Controls;

namespace Intel.NORLAVEX.Framework
{
    public interface IToolBarContainer
    {
        void AddToolBar(ToolBar toolbar, int priority = 0);
        void RemoveToolBar(ToolBar toolbar);
    }
}
