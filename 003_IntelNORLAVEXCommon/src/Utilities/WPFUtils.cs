/*
 * Static helpers for WPF views. They walk the visual tree upward from an element or from a
 * hit-tested point, and pull display text out of simple controls; SimpleFilter uses the text
 * helper as its default converter. They also build an Image from a relative path, lighten or
 * darken a color, refresh a collection's default view and render an element to a bitmap.
 * FindAncestorFromPoint delegates to FindAncestor, and GetTextFrom recurses into nested content.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;

namespace Intel.NORLAVEX.Common.Utilities
{
    public static class WPFUtils
    {
        public static T FindAncestor<T>(DependencyObject child) where T : DependencyObject
        {
            // The search starts at the child itself, so a child that is already a T is returned.
            // Null comes back once the visual root is passed without a match.
            DependencyObject ancestor = child;
            while (ancestor != null)
            {
                T t = ancestor as T;
                if (t != null)
                {
                    return t;
                }

                ancestor = VisualTreeHelper.GetParent(ancestor);
            }

            return null;
        }

        public static T FindAncestorFromPoint<T>(UIElement ui_elem, Point p) where T : DependencyObject
        {
            // p is in ui_elem's coordinates; the topmost element hit there is the starting point,
            // and a miss gives null.
            DependencyObject obj = ui_elem.InputHitTest(p) as DependencyObject;
            if (obj == null)
            {
                return null;
            }
            else if (obj is T)
            {
                return (T)obj;
            }
            else
            {
                return WPFUtils.FindAncestor<T>(obj);
            }
        }

        /// <summary>
        /// Get text from several types of GUI elements
        /// </summary>
        /// <param name="obj">Anything that is TextBlock, CheckBox, or some kind of panel, goes.</param>
        /// <returns>The text we found, or null</returns>
        public static string GetTextFrom(object obj)
        {
            // Checks run in the order string, TextBlock, CheckBox, Panel. A CheckBox's Content is
            // searched recursively, so a CheckBox holding a TextBlock yields that block's text.
            if (obj is string)
            {
                return (string)obj;
            }

            if (obj is TextBlock)
            {
                return (obj as TextBlock).Text;
            }
            if (obj is CheckBox)
            {
                return GetTextFrom((obj as CheckBox).Content);
            }

            // A Panel yields the first non-empty text among its children, searched depth first. A
            // panel with none, null, or any other type gives null.
            if (obj is Panel)
            {
                foreach (object child in (obj as Panel).Children)
                {
                    string text = GetTextFrom(child);
                    if (!string.IsNullOrEmpty(text))
                    {
                        return text;
                    }
                }
            }
            return null;
        }

        public static Image GetImage(string path)
        {
            // The path is a relative URI. Stretch.None with pixel snapping and layout rounding
            // draws the bitmap at its own size, aligned to device pixels.
            return new Image()
            {
                Source = new BitmapImage(new Uri(path, UriKind.Relative)),
                SnapsToDevicePixels = true,
                UseLayoutRounding = true,
                Stretch = System.Windows.Media.Stretch.None,
            };
        }

        /// <summary>
        /// Changes color's brightness. Transforms linearly from black to color to white as factor parameter goes from -1 to 1.
        /// Effectively makes a color lighter or darker.  
        /// </summary>
        /// <param name="color">Color to transform</param>
        /// <param name="factor">Brightness factor, range [-1...1]</param>
        /// <returns>Transformed color</returns>
        public static Color ChangeColorBrightness(Color color, float factor)
        {
            float red = (float)color.R;
            float green = (float)color.G;
            float blue = (float)color.B;

            // A negative factor scales each channel toward 0: -0.25 gives scale 0.75, so 200
            // becomes 150. A positive factor moves each channel toward 255 by that fraction: 0.5
            // turns 100 into (255-100)*0.5+100 = 177.5, cast to 177. Alpha is kept.
            if (factor < 0)
            {
                factor = 1 + factor;
                red *= factor;
                green *= factor;
                blue *= factor;
            }
            else
            {
                red = (255 - red) * factor + red;
                green = (255 - green) * factor + green;
                blue = (255 - blue) * factor + blue;
            }

            return Color.FromArgb(color.A, (byte)red, (byte)green, (byte)blue);
        }

        public static void RefreshViewOfSource(object source)
        {
            // Refresh re-runs the view's filter, sort and grouping over the source.
            ICollectionView view = CollectionViewSource.GetDefaultView(source);
            if (view != null)
            {
                view.Refresh();
            }
        }

        public static System.Windows.Media.Imaging.RenderTargetBitmap GetBitmap(FrameworkElement elem)
        {
            // The descendant bounds cover everything the element draws; their size, truncated to
            // whole pixels at 96 DPI, sets the bitmap size.
            Rect bounds = VisualTreeHelper.GetDescendantBounds(elem);

            // Create render bitmap and push bounds
            var renderBitmap = new RenderTargetBitmap((int)bounds.Width, (int)bounds.Height, 96.0, 96.0, PixelFormats.Pbgra32);
            var visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                var brush = new VisualBrush(elem);
                // Filling a rectangle at the origin with a VisualBrush maps the element's content
                // bounds onto it, so content with an offset still starts at the bitmap's corner.
                context.DrawRectangle(brush, null, new Rect(new Point(), bounds.Size));
            }
            renderBitmap.Render(visual);
            return renderBitmap;
        }
    }
}
