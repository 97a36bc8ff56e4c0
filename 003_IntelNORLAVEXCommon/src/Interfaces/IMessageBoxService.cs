/*
 * Contract for showing messages, confirmations, errors, warnings, input prompts and a file dialog,
 * with answers returned as a WPF MessageBoxResult, a bool or a string.
 */
using System;
using System.Windows;

namespace Intel.NORLAVEX.Common.Interfaces
{
    public interface IMessageBoxService
    {
        /// <summary>
        /// Details, button and icon are optional and null by default, which leaves the choice of
        /// defaults to the implementation.
        /// </summary>
        MessageBoxResult ShowMessage(string caption, string text, string details=null, MessageBoxButton? button = null, MessageBoxImage? icon = null );
        bool ShowMessageWithConfirmation(string caption, string text, MessageBoxButton button = MessageBoxButton.OKCancel );
        void ShowError(string caption, string text, Exception exception);
        void ShowError(string caption, string text, string details);
        void ShowWarning(string text);
        string ShowInputMessageBox(string caption, string messagetext, string inputmessageText);
        string ShowFileDialogBox(string extension, string filter);
    }
}
