using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Intel.NORLAVEX.Common.Views.DragDrop
{
    /// <summary>
    /// Item and layout helpers for DragDropHelper. Items are moved in the ItemsSource when one is
    /// set (it must be an IList), otherwise in the control's own Items.
    /// </summary>
    public static class Utilities
    {
        public static bool IsMovementBigEnough(Point initialMousePosition, Point currentPosition)
        {
            return Math.Abs(currentPosition.X - initialMousePosition.X) >= SystemParameters.MinimumHorizontalDragDistance
                || Math.Abs(currentPosition.Y - initialMousePosition.Y) >= SystemParameters.MinimumVerticalDragDistance;
        }

        /// <summary>
        /// Returns the index the item had, or -1 when it was not found or could not be removed.
        /// </summary>
        public static int RemoveItemFromItemsControl(ItemsControl itemsControl, object itemToRemove)
        {
            int index = -1;
            IEnumerable itemsSource = itemsControl.ItemsSource;
            if (itemsSource == null)
            {
                index = itemsControl.Items.IndexOf(itemToRemove);
                if (index != -1)
                    itemsControl.Items.RemoveAt(index);
            }
            else if (itemsSource is IList)
            {
                IList list = (IList)itemsSource;
                index = list.IndexOf(itemToRemove);
                if (index != -1)
                    list.RemoveAt(index);
            }
            return index;
        }

        public static void InsertItemInItemsControl(ItemsControl itemsControl, object itemToInsert, int insertionIndex)
        {
            if (insertionIndex < 0)
                return;
            IEnumerable itemsSource = itemsControl.ItemsSource;
            if (itemsSource == null)
                itemsControl.Items.Insert(insertionIndex, itemToInsert);
            else if (itemsSource is IList)
                ((IList)itemsSource).Insert(insertionIndex, itemToInsert);
        }

        /// <summary>
        /// True when the panel holding the item container stacks its items vertically (also when
        /// there is no container or the panel has no orientation).
        /// </summary>
        public static bool HasVerticalOrientation(FrameworkElement itemContainer)
        {
            if (itemContainer == null)
                return true;
            DependencyObject panel = VisualTreeHelper.GetParent(itemContainer);
            if (panel is StackPanel)
                return ((StackPanel)panel).Orientation == Orientation.Vertical;
            if (panel is VirtualizingStackPanel)
                return ((VirtualizingStackPanel)panel).Orientation == Orientation.Vertical;
            if (panel is WrapPanel)
                return ((WrapPanel)panel).Orientation == Orientation.Vertical;
            return true;
        }

        public static bool IsInFirstHalf(FrameworkElement container, Point clickedPoint, bool hasVerticalOrientation)
        {
            if (hasVerticalOrientation)
                return clickedPoint.Y < container.ActualHeight / 2;
            return clickedPoint.X < container.ActualWidth / 2;
        }

        public static IEnumerable GetItemsSource(ItemsControl itemsControl)
        {
            return itemsControl.ItemsSource;
        }
    }
}
