/*
 * Keeps the DataContext of menu controls in step with one shared value: added or replaced items
 * take the collection's DataContext when it is set, and changing it moves every item still holding
 * the old value to the new one.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Intel.NORLAVEX.Common.Utilities
{
    /// <summary>
    ///     Extends functionality so that the DataContext property of
    ///     any menu items are automatically updated when set.
    /// </summary>
    public class MenuItemCollection : ObservableCollection<Control>
    {
        private object mDataContext = null;

        public object DataContext
        {
            get { return mDataContext; }
            set
            {
                object old = mDataContext;
                mDataContext = value;
                OnDataContextChanged(old, value);
            }
        }

        protected override void InsertItem(int index, Control item)
        {
            base.InsertItem(index, item);
            // A null context leaves the item's own DataContext untouched.
            if (null != mDataContext)
            {
                item.DataContext = mDataContext;
            }
        }

        protected override void SetItem(int index, Control item)
        {
            base.SetItem(index, item);
            if (null != mDataContext)
            {
                item.DataContext = mDataContext;
            }
        }

        private void OnDataContextChanged(object old, object newvalue)
        {
            foreach (var c in this)
            {
                // Reference comparison: items given some other DataContext keep it, so a per-item
                // override survives a change.
                if (c.DataContext == old)
                {
                    c.DataContext = newvalue;
                }
            }
        }
    }
}
