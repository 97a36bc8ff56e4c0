/*
 * Holds one SortedCompositeCollection for each MenuRegions value. All of them are created in the
 * constructor, so no region is ever null. Add and Remove select a collection by the region's
 * integer value, and the named properties expose fixed slots of the same array.
 */
using Intel.NORLAVEX.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Collections;

namespace Intel.NORLAVEX
{
    public class Menus
    {
        public Intel.NORLAVEX.Common.Utilities.SortedCompositeCollection FILE { get { return mMenus[0]; } }
        public Intel.NORLAVEX.Common.Utilities.SortedCompositeCollection FILE_NEW { get { return mMenus[1]; } }
        public Intel.NORLAVEX.Common.Utilities.SortedCompositeCollection FILE_OPEN { get { return mMenus[2]; } }
        public Intel.NORLAVEX.Common.Utilities.SortedCompositeCollection FILE_SAVE { get { return mMenus[3]; } }
        public Intel.NORLAVEX.Common.Utilities.SortedCompositeCollection EDIT { get { return mMenus[4]; } }
        /// <summary>
        /// TOOLS reads slot 7 and OPTIONS slot 6, and slot 5 has no property, so these indexes must
        /// stay in step with the MenuRegions numbering that Add and Remove use.
        /// </summary>
        public Intel.NORLAVEX.Common.Utilities.SortedCompositeCollection TOOLS { get { return mMenus[7]; } }
        public Intel.NORLAVEX.Common.Utilities.SortedCompositeCollection OPTIONS { get { return mMenus[6]; } }
        public Intel.NORLAVEX.Common.Utilities.SortedCompositeCollection VIEW { get { return mMenus[8]; } }

        /// <summary>
        /// The array is sized from the count of MenuRegions values, which assumes the enum's values
        /// run from 0 to count - 1 with no gaps.
        /// </summary>
        private Common.Utilities.SortedCompositeCollection[] mMenus = new Common.Utilities.SortedCompositeCollection[Enum.GetValues(typeof(MenuRegions)).Length];
        public Menus()
        {
            for (int i = 0; i < mMenus.Length; i++)
                mMenus[i] = new Common.Utilities.SortedCompositeCollection();
        }

        public void Add(MenuRegions region, IEnumerable items, int priority)
        {
            // The priority is handed unchanged to the region's collection, which receives the
            // whole item group in one call.
            mMenus[(int)region].Add(items, priority);
        }
        public void Remove(MenuRegions region, IEnumerable items)
        {
            // Removal goes to the same region the items were added under, so callers must pass the
            // region they used for Add.
            mMenus[(int)region].Remove(items);
        }
    }
}
