using System;
using System.Windows;

namespace Intel.NORLAVEX.Common.Interfaces
{
    /// <summary>
    /// Provides a common interface for working a Top-most view, such as the main
    /// application window, or a popup window to perform common windowing actions
    /// such as initializing the window and closing the window.
    /// </summary>
    public interface ITopView
    {
        event RoutedEventHandler ShowingWaitMessage;
        event RoutedEventHandler HidingWaitMessage;

        /// <summary>
        /// Show the "wait" message.
        /// </summary>
        /// <param name="waitMessage">The message to display.</param>
        Guid ShowWaitMessage(string waitMessage);

        void HideWaitMessage(Guid guid);

        void ClearAllWaitMessage();

        /// <summary>
        /// Returns an ITopView, so top views can be chained.
        /// </summary>
        ITopView TopView { get; }
    }
}
