/*
 * Moves keyboard focus to the next element and back, then to the previous one and back, so the
 * element loses and regains focus and work tied to losing focus, such as a binding that updates
 * its source on LostFocus, runs.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;

namespace Intel.NORLAVEX.Common.Extensions
{
    public static class FrameworkElementExtentions
    {
        /// <summary>
        /// Applies the changes.
        /// </summary>
        /// <param name="frameworkElement">The framework element.</param>
        [ExcludeFromCodeCoverage]
        public static void ApplyChanges(this FrameworkElement frameworkElement)
        {
            frameworkElement.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            frameworkElement.Focus();
            frameworkElement.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
            frameworkElement.Focus();
        }
    }
}
