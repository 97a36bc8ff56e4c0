/*
 * Wraps MessageBox.Show, a SingleInputDlg and an OpenFileDialog behind IMessageBoxService and
 * exports it through MEF under that interface. ShowError and ShowWarning both funnel into
 * ShowMessage, which falls back to OK and Information when no button or icon is given.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using Intel.NORLAVEX.Common.Controls;
using Intel.NORLAVEX.Common.Interfaces;
using Intel.NORLAVEX.Common.Resources;
using Microsoft.Win32;

namespace Intel.NORLAVEX.Common.Utilities
{
    /// <summary>
    /// Shows messages, errors, confirmations and input prompts in standard message boxes. Details
    /// are shown below the message text.
    /// </summary>
    [Export(typeof(IMessageBoxService))]
    public class MessageBoxService : IMessageBoxService
    {
        public MessageBoxResult ShowMessage(string caption, string text, string details = null, MessageBoxButton? button = null, MessageBoxImage? icon = null)
        {
            // Null or empty details add nothing. Otherwise one blank line separates them from the
            // text, so "Failed" with details "code 5" shows as "Failed", an empty line, then "code
            // 5".
            if (!string.IsNullOrEmpty(details))
                text += Environment.NewLine + Environment.NewLine + details;
            return MessageBox.Show(text, caption, button ?? MessageBoxButton.OK, icon ?? MessageBoxImage.Information);
        }

        public bool ShowMessageWithConfirmation(string caption, string text, MessageBoxButton button = MessageBoxButton.OKCancel)
        {
            MessageBoxResult result = MessageBox.Show(text, caption, button, MessageBoxImage.Question);
            // Only OK and Yes count as consent. No, Cancel and any other result return false.
            return result == MessageBoxResult.OK || result == MessageBoxResult.Yes;
        }

        public void ShowError(string caption, string text, Exception exception)
        {
            // A null exception shows no details. Otherwise its ToString is appended, which
            // includes the type, the message and the stack trace.
            ShowError(caption, text, exception != null ? exception.ToString() : null);
        }

        public void ShowError(string caption, string text, string details)
        {
            ShowMessage(caption, text, details, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void ShowWarning(string text)
        {
            // The caption is taken from MainResources, so callers pass only the text.
            ShowMessage(MainResources.MessageBoxWarningText, text, null, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Returns the entered text, or null when the prompt is cancelled.
        /// </summary>
        public string ShowInputMessageBox(string caption, string messagetext, string inputmessageText)
        {
            var dlg = new SingleInputDlg
            {
                Title = caption,
                Label = messagetext,
                Text = inputmessageText,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            // ShowDialog returns a nullable bool, and only true (not false or null) yields the
            // text. That text may be the untouched initial text.
            return dlg.ShowDialog() == true ? dlg.Text : null;
        }

        /// <summary>
        /// Returns the chosen file's path, or null when the dialog is cancelled.
        /// </summary>
        public string ShowFileDialogBox(string extension, string filter)
        {
            // Filter takes the standard "Description|*.ext" pairs separated by '|'.
            var dlg = new OpenFileDialog { DefaultExt = extension, Filter = filter };
            return dlg.ShowDialog() == true ? dlg.FileName : null;
        }
    }
}
