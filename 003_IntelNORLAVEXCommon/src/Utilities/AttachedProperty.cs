/*
 * Keeps one value per FrameworkElement in a dictionary. When an element unloads and is no longer
 * inside any Window, its entry is dropped and the handler removed.
 */
using System.Collections.Generic;
using System.Windows;

namespace Intel.NORLAVEX.Common.Utilities
{
    public class AttachedProperty<V>
    {
        private Dictionary<FrameworkElement, V> _values = new Dictionary< FrameworkElement, V>();

        public V this[FrameworkElement elem]
        {
            get { return Get(elem); }
            set { Set(elem, value); }
        }

        public V Get(FrameworkElement key)
        {
            // An element with no stored value yields default(V).
            V val = default(V);
            _values.TryGetValue(key, out val);
            return val;
        }

        public void Set(FrameworkElement elem, V value)
        {
            _values[elem] = value;

            elem.Unloaded += OnKeyUnloaded;
        }

        public void Clear(FrameworkElement elem)
        {
            elem.Unloaded -= OnKeyUnloaded;
            _values.Remove(elem);
        }

        /// <summary>
        /// Unloaded can also fire while an element is moved within a window, so the entry is kept
        /// if the element still has a window.
        /// </summary>
        private void OnKeyUnloaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;

            if (element == null)
                return;

            // no longer part of the visual tree
            if (Window.GetWindow(element) == null)
            {
                Clear(element);
            }
        }
    }
}
