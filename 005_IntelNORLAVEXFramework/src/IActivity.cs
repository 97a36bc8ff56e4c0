/*
 * Describes an activity entry with a category, title, icon, tooltip and priority that runs a
 * command with a parameter, and a manager that collects and lists activities.
 */
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Intel.NORLAVEX.Framework
{
    public interface IActivity
    {
        string Category { get; }
        string Title { get; }
        BitmapImage Icon { get; }
        ICommand Command { get; }
        object CommandParameter { get; }
        string Tooltip { get; }
        int Priority { get; }
    }

    public interface IActivityManager
    {
        void Add(IActivity activity);
        IEnumerable<IActivity> Activities { get; }
    }
}
