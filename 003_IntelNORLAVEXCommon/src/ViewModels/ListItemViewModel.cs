using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Intel.NORLAVEX.Common.ViewModels
{
    /// <summary>
    /// View model class for item lists that need updates on property changes.
    /// Use this instead of a simple list, when you want to show numeric data in a datagrid, and
    /// make changes to it.
    /// </summary>
    public class ListItemViewModel<T> : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private IList<T> _Values;
        private int _Index;

        public T Value
        {
            get
            {
                return _Values[_Index];
            }
            set
            {
                // Object.Equals copes with null values of T and skips both the write and the
                // notification when nothing changed.
                if (!Object.Equals(value, _Values[_Index]))
                {
                    _Values[_Index] = value;
                    NotifyPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Wraps one slot of the given list rather than a copy, so setting Value writes straight
        /// into values[index]. The index is not checked here; an out-of-range index throws on the
        /// first access to Value.
        /// </summary>
        public ListItemViewModel(IList<T> values, int index)
        {
            _Values = values;
            _Index = index;
        }

        protected void NotifyPropertyChanged(String name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
