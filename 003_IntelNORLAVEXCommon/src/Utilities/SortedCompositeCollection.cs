using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Intel.NORLAVEX.Common.Utilities
{
    /// <summary>
    /// One bindable list made of groups of items, ordered by priority (lower first, equal
    /// priorities in the order added). Changes of a group that reports them are passed on.
    /// </summary>
    public class SortedCompositeCollection : IEnumerable, INotifyCollectionChanged
    {
        private readonly List<KeyValuePair<int, IEnumerable>> _groups = new List<KeyValuePair<int, IEnumerable>>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public void Add(IEnumerable items, int priority)
        {
            var index = _groups.Count(group => group.Key <= priority);
            _groups.Insert(index, new KeyValuePair<int, IEnumerable>(priority, items));

            var notifying = items as INotifyCollectionChanged;
            if (notifying != null)
            {
                notifying.CollectionChanged += OnGroupChanged;
            }
            OnReset();
        }

        /// <summary>
        /// Removes the group that was added as this same collection.
        /// </summary>
        public void Remove(IEnumerable items)
        {
            if (_groups.RemoveAll(group => ReferenceEquals(group.Value, items)) == 0)
            {
                return;
            }

            var notifying = items as INotifyCollectionChanged;
            if (notifying != null)
            {
                notifying.CollectionChanged -= OnGroupChanged;
            }
            OnReset();
        }

        public IEnumerator GetEnumerator()
        {
            return _groups.SelectMany(group => group.Value.Cast<object>()).GetEnumerator();
        }

        private void OnGroupChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnReset();
        }

        private void OnReset()
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }
    }
}
