using System.Windows;
using System.Windows.Controls.Primitives;

namespace Intel.NORLAVEX.Common.Controls
{
    /// <summary>
    /// A toggle button that reads "More" while unchecked and "Less" while checked; bind IsChecked
    /// to show or hide the extra part.
    /// </summary>
    public class MoreLessToggleButton : ToggleButton
    {
        public MoreLessToggleButton()
        {
            Content = "More";
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            Content = "Less";
            base.OnChecked(e);
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            Content = "More";
            base.OnUnchecked(e);
        }
    }
}
