using System.Collections.ObjectModel;

namespace Intel.NORLAVEX.Common.Utilities
{
    /// <summary>
    /// Index 0 is the most recent item, and each item appears at most once.
    /// </summary>
    public class MRUList<T> : ObservableCollection<T>
    {
        /// <summary>
        /// A value of zero or less means no size limit.
        /// </summary>
        public int MaxSize {get;set;}

        public T MRUItem
        {
            get
            {
                // An empty list returns default(T).
                if (Count == 0)
                    return default(T);
                else 
                    return this[0];
            }
        }

        public MRUList()
        {
            MaxSize = 10;
        }


        /// <summary>
        /// Either put a new element into MRU st it's most recent
        /// or else if existing, move it to most recent.
        /// </summary>
        /// <param name="item">Item to push as most recent</param>
        public void AddMRU(T item)
        {
            // find it & move to top
            while (Remove(item))
            { }

            // Every earlier copy was removed above, so the item now appears only here.
            Insert(0,item);

            // remove oldest if over limit
            while (Count > MaxSize && MaxSize>0)
                RemoveAt(Count-1);
        }
    }
}
