/*
 * Mirrors an ObservableCollection into another collection by passing each source item through
 * Factory. _Origin maps each source item to the item created for it, so a removal deletes exactly
 * that item from Destination. Add, Remove and Reset notifications are applied, and TargetChanged
 * is raised after each one.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Intel.NORLAVEX.Common.Utilities.Binding
{
    public class CollectionAdapter<ST, DT>
    {
        public readonly ObservableCollection<ST> Source;
        public readonly ICollection<DT> Destination;
        public readonly ItemFactory Factory;

        /// <summary>
        /// Keyed by source item, so source items must be distinct by equality: Dictionary.Add
        /// throws on a duplicate key.
        /// </summary>
        private Dictionary<ST, DT> _Origin;

        /// <summary>
        /// Starts as an empty delegate so it can be invoked without a null check.
        /// </summary>
        private Action _OnTargetChanged = ()=>{ };

        public event Action TargetChanged
        {
            add { _OnTargetChanged += value; }
            remove { _OnTargetChanged -= value; }
        }

        public delegate DT ItemFactory(ST SourceItem);
        
        public CollectionAdapter(ObservableCollection<ST> src,
                                 ICollection<DT> dst,
                                 ItemFactory itemFactory)
        {
            Source = src;
            Destination = dst;
            Factory = itemFactory;
            Source.CollectionChanged += OnCollectionChanged;
            _Origin = new Dictionary<ST, DT>();
            // Destination is emptied first so it holds only mapped items; the constructor raises
            // no TargetChanged.
            Destination.Clear();
            foreach (var item in src)
            {
                AddNewItemToDest(item);
            }
        }

        /// <summary>
        /// Added items are appended, so Destination does not follow source indices. Reset rebuilds
        /// everything from Source. Replace and Move throw NotSupportedException.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (ST item in e.NewItems)
                {
                    AddNewItemToDest(item);
                }
                _OnTargetChanged();
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (ST item in e.OldItems)
                {
                    Destination.Remove(_Origin[item]);
                    _Origin.Remove(item);
                }
                _OnTargetChanged();
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                Destination.Clear();
                _Origin.Clear();
                foreach (var item in Source)
                {
                    AddNewItemToDest(item);
                }
                _OnTargetChanged();
            }
            else
                throw new NotSupportedException();
        }

        private void AddNewItemToDest(ST s)
        {
            DT t = Factory(s);
            Destination.Add(t);
            _Origin.Add(s, t);
        }
    }
}
