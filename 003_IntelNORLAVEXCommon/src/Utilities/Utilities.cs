using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Threading;
using Intel.NORLAVEX.Common.Interfaces;
using System.Collections;
using Intel.NORLAVEX.Common.Resources;
using System.Xml.Serialization;

namespace Intel.NORLAVEX.Common.Utilities
{
    public static class Utilities
    {
        public static bool IsApplicationUnderTest()
        {
            // True when no WPF Application exists, as in a console or test host, or when
            // NORLAVEX_UNDER_TEST is set.
            return
            Application.Current == null // console app
            || (Environment.GetEnvironmentVariable("NORLAVEX_UNDER_TEST") != null);
        }

        public static bool IsExternalRelease()
        {
            // Selected at various times for an external release.           
            return true;
        }

        /// <summary>
        /// Based on the PP name in CUI, get a URI for
        /// the slick view image file.  E.g "denv" => "..../denv.png"
        /// </summary>
        /// <param name="basename"></param>
        /// <returns></returns>
        public static Uri LayoutUriFromCharacterization(string basename)
        {
            // The folder string is joined to the name without a separator, so it must end with
            // '/'. The result must be absolute or the Uri constructor throws.
            Uri uri = new Uri(Uri.EscapeUriString(
                String.Format("{0}{1}", ConfigSettings.LayoutImageFolderUriString, basename)),
                UriKind.Absolute);
            return uri;
        }
        
        /// <summary>
        /// Given a the abosulte description path, return the slickview (image) path.
        /// E.g. C:/something/Client_XLK/LayoutDescriptionFile.xml => 
        ///      C:/something/Client_XLK/Images/ .... img_name
        /// </summary>
        /// <param name="charpath"></param>
        /// <param name="img_name"></param>
        /// <returns></returns>
        public static Uri LayoutUriFromCharacterization(string charpath, string img_name)
        {
            if (String.IsNullOrEmpty(charpath))
            {
                return null;
            }
            try
            {
                // Example: "C:\x\Client_XLK\Layout.xml" with "a.png" gives
                // "C:\x\Client_XLK\Images\a.png". Invalid path characters, or a root path with no
                // directory, make this throw; the catch then returns null.
                string img_path = Path.Combine(Path.GetDirectoryName(charpath), "Images", img_name);
                return new Uri(img_path, UriKind.Absolute);
            }
            catch
            {
                // No image path, or image doesn't exist proceed without image
            }
            return null;
        }

        // Check the visual or logical parents until T is found
        public static T TryFindParent<T>(DependencyObject child) where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);
 
            //we've reached the end of the tree
            if (parentObject == null) return null;
 
            //check if the parent matches the type we're looking for
            var parent = parentObject as T;
            // Only the visual tree is walked, and the search starts at the parent, so the child
            // itself is never returned. GetParent throws for objects that are not Visual or
            // Visual3D.
            if (parent != null)
            {
                return parent;
            }
            else
            {
                return TryFindParent<T>(parentObject);
            }
        }

        /// <summary>
        /// This behaves like TryFindParent&lt;Window&gt;.
        /// </summary>
        public static Window GetParentWindow(DependencyObject child)
        {
            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //we've reached the end of the tree
            if (parentObject == null) return null;

            //check if the parent matches the type we're looking for
            var parent = parentObject as Window;
            if (parent != null)
            {
                return parent;
            }
            else
            {
                return GetParentWindow(parentObject);
            }
        }

        public static TChildItem FindVisualChild<TChildItem>(DependencyObject obj) where TChildItem : DependencyObject
        {
            TChildItem child = null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject childTest = VisualTreeHelper.GetChild(obj, i);

                // A matching element's own subtree is not searched. Later matches overwrite
                // earlier ones, so the result is the last match in child order.
                if (childTest is TChildItem)
                {
                    child = (TChildItem)childTest;
                }
                else
                {
                    TChildItem potentialChild = FindVisualChild<TChildItem>(childTest);

                    if (potentialChild != null)
                    {
                        child = potentialChild;
                    }
                }
            }

            return child;
        }

        public static bool NullableDoublesEqual(Nullable<double> x, Nullable<double> y, double epsilon)
        {
            // Two nulls count as equal. The test is strictly less than epsilon, so an epsilon of 0
            // never matches. Example: 1.0 and 1.05 with epsilon 0.1 are equal.
            bool equal = (x.HasValue == y.HasValue);
            if (x.HasValue)
            {
                equal = (equal && Math.Abs(x.Value - y.Value) < epsilon);
            }
            return equal;
        }

        #region FindChildren

        /// <summary>
        /// Finds all childer of the specified type
        /// </summary>
        public static IEnumerable<T> FindChildrenOfType<T>(DependencyObject ob) where T : class
        {
            // Depth-first pre-order, evaluated lazily. Unlike FindVisualChild, the subtree of a
            // match is still searched, so nested matches are all yielded.
            foreach (DependencyObject child in Utilities.GetChildren(ob))
            {
                // yield the child itself, if it's of the right type.
                T cast_child = child as T;

                if (cast_child != null)
                {
                    yield return cast_child;
                }

                // recursively yield children
                foreach (T descendent in Utilities.FindChildrenOfType<T>(child))
                {
                    yield return descendent;
                }
            }
        }

        /// <summary>
        /// Gets the child controls 
        /// </summary>
        public static IEnumerable<DependencyObject> GetChildren(DependencyObject ob)
        {
            // The count is read once, before iteration starts.
            int child_count = VisualTreeHelper.GetChildrenCount(ob);

            for (int i = 0; i < child_count; ++i)
            {
                yield return VisualTreeHelper.GetChild(ob, i);
            }
        }

        #endregion
    }
}
