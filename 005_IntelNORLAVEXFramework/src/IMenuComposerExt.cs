/*
 * Extension methods that add or remove every entry of a menu container through an IMenuComposer,
 * one key and value pair at a time.
 */
using System.Windows.Controls;

namespace Intel.NORLAVEX.Framework
{
    public static class IMenuComposerExt
    {
        public static void AddMenu(this IMenuComposer _this, MenuContainer cont)
        {
            foreach (var item in cont)
            {
                // Entries added this way always pass zero as the third argument.
                _this.AddMenu(item.Key, item.Value, 0);
            }
        }

        public static void RemoveMenu(this IMenuComposer _this, MenuContainer cont)
        {
            foreach (var item in cont)
            {
                _this.RemoveMenu(item.Key, item.Value);
            }
        }
    }
}
