/*
 * Declares the named menu regions and a composer that adds or removes groups of controls per
 * region, with an ordering priority; IMenuProvider exposes such groups as a MenuContainer.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace Intel.NORLAVEX.Framework
{
    public enum MenuRegions
    {
        FILE,
        FILE_NEW,
        FILE_OPEN,
        FILE_SAVE,
        EDIT,
        CUSTOM,
        OPTIONS,
        TOOLS,
        VIEW
    }

    public interface IMenuComposer
    {
        void AddMenu(MenuRegions region, IEnumerable<Control> items, int priority = 0);
        void RemoveMenu(MenuRegions region, IEnumerable<Control> items);
    }

    public interface IMenuProvider
    {
        MenuContainer MenuContainer { get; }
    }

    /// <summary>
    /// Preset priority values spaced 1000 apart so callers can use values in between; HIGH is the
    /// smallest number.
    /// </summary>
    public static class Priorities
    {
        public const int HIGH = 0;
        public const int MEDIUM = 1000;
        public const int LOW = 2000;
    }
}
