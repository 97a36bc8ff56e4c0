/*
 * A workspace item for the Welcome page. Its item type is registered once as a static value, and
 * each instance is public but cannot be selected.
 */
using Intel.NORLAVEX.Framework.DocumentModel;
using System.ComponentModel.Composition;

namespace Intel.NORLAVEX
{
    public class WelcomeItem : WorkspaceItem
    {
        public static readonly ItemType ITEM_TYPE = ItemType.Register("document/welcome", "", "/Common;component/Images/16x16/go-home.png");
        public WelcomeItem() : base(ITEM_TYPE)
        {
            Name = "Welcome";
            this.ClearAttributes(IWorkspaceItemAttributes.Selectable);
            this.SetAttributes(IWorkspaceItemAttributes.Public);
        }
    }
}
