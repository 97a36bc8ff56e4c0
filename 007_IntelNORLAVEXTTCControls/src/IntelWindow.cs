using System.Windows;
using Intel.NORLAVEX.Common.Views;

namespace Intel.NORLAVEX.TTC.Controls
{
    /// <summary>
    ///     A window showing one view, owned by the window of another element. A hosted ViewBase
    ///     gives the title, may refuse the close and is told when the window state changes.
    /// </summary>
    public class IntelWindow : Window
    {
        public IntelWindow(FrameworkElement content, FrameworkElement owner)
        {
            Content = content;
            Owner = GetWindow(owner);
            var view = content as ViewBase;
            if (view != null)
            {
                Title = view.Title;
                Closing += (sender, args) => args.Cancel = view.OnParentWindowClosing();
                StateChanged += (sender, args) => view.OnParentWindowStateChanged(WindowState);
            }
        }
    }
}
