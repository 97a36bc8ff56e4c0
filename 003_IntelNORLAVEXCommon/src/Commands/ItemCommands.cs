/*
 * Declares five routed UI commands for adding, removing, clearing and reordering list items; being
 * routed commands, they only act where a command binding handles them.
 */
namespace Intel.NORLAVEX.Common.Commands {
    using System.Windows.Input;

    public static class ItemCommands {
        public static RoutedUICommand AddItem = new RoutedUICommand(@"Add", @"Add", typeof(ItemCommands));
        public static RoutedUICommand RemoveItem = new RoutedUICommand(@"Remove", @"Remove", typeof(ItemCommands));
        /// <summary>
        /// The display text has a space but the command name does not.
        /// </summary>
        public static RoutedUICommand RemoveAllItems = new RoutedUICommand(@"Remove All", @"RemoveAll", typeof(ItemCommands));
        public static RoutedUICommand MoveItemUp = new RoutedUICommand(@"MoveUp", @"MoveUp", typeof(ItemCommands));
        public static RoutedUICommand MoveItemDown = new RoutedUICommand(@"MoveDown", @"MoveDown", typeof(ItemCommands));
    }
}
