/*
 * Defines three attached dependency properties that a page element carries for its container: a
 * title string, a modified flag and a color tag that defaults to transparent. Callers set each one
 * either directly or through a data binding. The binding overloads wrap a source object and a
 * property path into a Binding and attach it with BindingOperations, so the value follows changes
 * in the source. ClearPageColorTag only takes effect when a binding is attached.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Intel.NORLAVEX.Framework
{
    public static class IPageContainerProperties
    {
        /// <summary>
        /// No metadata is given, so an unset title reads as null.
        /// </summary>
        public static readonly DependencyProperty PageTitleProperty =
            DependencyProperty.RegisterAttached("PageTitle", typeof(string), typeof(IPageContainerProperties));

        /// <summary>
        /// No metadata is given, so an unset flag reads as false.
        /// </summary>
        public static readonly DependencyProperty PageModifiedProperty =
            DependencyProperty.RegisterAttached("PageModified", typeof(bool), typeof(IPageContainerProperties));

        public static readonly DependencyProperty PageColorTagProperty =
            DependencyProperty.RegisterAttached("PageColorTag", typeof(Color), typeof(IPageContainerProperties),
                new FrameworkPropertyMetadata() { DefaultValue = Colors.Transparent });

        public static string GetPageTitle(DependencyObject obj)
        {
            return (string)obj.GetValue(PageTitleProperty);
        }

        public static void SetPageTitle(this DependencyObject obj, string value)
        {
            obj.SetValue(PageTitleProperty, value);
        }

        public static void SetPageTitle(this DependencyObject obj, object source, string source_prop)
        {
            // The title updates only if the source raises change notifications for the named
            // property.
            SetPageTitle(obj, new Binding()
            {
                Source = source,
                Path = new PropertyPath(source_prop)
            });
        }

        /// <summary>
        /// Replaces any local value or earlier binding on the title.
        /// </summary>
        public static void SetPageTitle(this DependencyObject obj, BindingBase binding)
        {
            BindingOperations.SetBinding(obj, PageTitleProperty, binding);
        }

        public static bool GetPageModified(DependencyObject obj)
        {
            return (bool)obj.GetValue(PageModifiedProperty);
        }

        public static void SetPageModified(DependencyObject obj, bool value)
        {
            obj.SetValue(PageModifiedProperty, value);
        }

        public static Color GetPageColorTag(DependencyObject obj)
        {
            return (Color)obj.GetValue(PageColorTagProperty);
        }

        public static void SetPageColorTag(DependencyObject obj, Color value)
        {
            obj.SetValue(PageColorTagProperty, value);
        }

        /// <summary>
        /// Unlike the title overload, this one requires an INotifyPropertyChanged source.
        /// </summary>
        public static void SetPageColorTag(DependencyObject obj, INotifyPropertyChanged source, string prop)
        {
            BindingOperations.SetBinding(obj, PageColorTagProperty, new Binding()
            {
                Source = source,
                Path = new PropertyPath(prop)
            });
        }

        /// <summary>
        /// A color set with SetPageColorTag(obj, Color) is a local value, not a binding, so it
        /// stays in place.
        /// </summary>
        public static void ClearPageColorTag(DependencyObject obj)
        {
            BindingOperations.ClearBinding(obj, PageColorTagProperty);
        }
    }
}
