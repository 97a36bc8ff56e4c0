/*
 * Holds a list of strings in a dependency property on a FrameworkElement, so the list can be set
 * by a WPF binding, and answers membership tests against it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Intel.NORLAVEX.Common.ValidationRules
{
    public class DependantStringList : FrameworkElement
    {
        public static readonly DependencyProperty ItemsListProperty =
            DependencyProperty.Register("ItemsList", typeof(List<String>), typeof(DependantStringList));
        public List<String> ItemsList
        {
            get { return (List<String>)GetValue(ItemsListProperty); }
            set { SetValue(ItemsListProperty, value); }
        }

        /// <summary>
        /// Returns false while no list is set, so a missing list reads as an empty one.
        /// </summary>
        public bool Contains(String item)
        {
            return ((ItemsList != null)  && (ItemsList.Contains(item)));
        }
    }
}
