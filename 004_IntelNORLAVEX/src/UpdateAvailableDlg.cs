/*
 * A window that tells the user an update to the given Version is available and reports the user's
 * choice through UpdateRequested just before it closes. With no subscriber, both buttons simply
 * close the dialog.
 */
using System;
using System.Windows;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.Common;
using Intel.NORLAVEX.Framework;
using System.Windows.Threading;
using System.Windows.Controls;

namespace Intel.NORLAVEX
{
    public partial class UpdateAvailableDlg : Window
    {
        #region Event

        public delegate void UpdateRequestHandler(bool result, bool ignore, bool reminder);

        public event UpdateRequestHandler UpdateRequested;

        /// <summary>
        /// Read only by the Remind Me handler, which passes it as the ignore flag; the Yes handler
        /// always reports false for ignore.
        /// </summary>
        public bool IgnoreUpdate { get; set; }

        #endregion

        #region Construction
        /// <summary>
        /// Initializes a new instance of the UpdateAvailableDlg class.
        /// </summary>
        public UpdateAvailableDlg(System.Version version)
        {
            // Version is set before InitializeComponent, so it is already in place while the XAML
            // content is built.
            Version = version;
            InitializeComponent();
        }

        #endregion
        #region Properties
        public System.Version Version { get; protected set; }
        #endregion 
        #region Events

        private void OnYes(Object sender, RoutedEventArgs e)
        {
            // Yes reports an accepted update with the ignore and reminder flags both cleared.
            if (UpdateRequested != null)
                UpdateRequested(true, false, false);
            Close();
        }
        private void OnRemindMe(Object sender, RoutedEventArgs e)
        {
            // Remind Me reports the update as declined, with the reminder flag set.
            if (UpdateRequested != null)
                UpdateRequested(false, IgnoreUpdate, true);
            Close();
        }
        #endregion

    }
}
