/*
 * An About dialog: Close ends it with a true result, hyperlinks are started as processes, and the
 * license link closes this dialog before opening a license dialog loaded from license.rtf beside
 * the application.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Controls;
using Intel.NORLAVEX.Common;
using Intel.NORLAVEX.Common.Controls;
using Intel.NORLAVEX.Common.Utilities;

namespace Intel.NORLAVEX
{
    /// <summary>
    /// Interaction logic for AboutDlg.xaml
    /// </summary>
    public partial class AboutDlg : Window
    {
        public AboutDlg()
        {
            InitializeComponent();
        }

        public Uri DocumentationUri
        {
            get { return new Uri("https://wiki.example/ThermalDesignStudio"); }
        }

        public Uri SubmitTicketUri
        {
            get { return new Uri("https://tickets.example/appstore/article/#/client_platf.bug"); }
        }

        public bool EXTERNAL_RELEASE
        {
            get { return true; }
        }
        
        private void OnClose(object sender, RoutedEventArgs e)
        {
            // Assigning DialogResult closes a window shown with ShowDialog and makes that call
            // return true.
            this.DialogResult = true;
        }

        private void OnNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the event handled stops the hyperlink's own navigation after the process is
            // started.
            e.Handled = true;
        }

        private void OnShowLicense(object sender, RequestNavigateEventArgs args)
        {
            args.Handled = true;
            // This dialog closes before the license dialog appears, so the two are never open
            // together.
            this.DialogResult = true;

            LicenseDlg dlg;
            using (var waitCursor = new WaitCursor())
            {
                dlg = new LicenseDlg { WindowStartupLocation = WindowStartupLocation.CenterScreen };
                // No condition included since release should always have the license file
                dlg.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"license.rtf"));
            }
            // The wait cursor covers only construction and file loading; it is disposed before
            // this modal call blocks.
            dlg.ShowDialog();
        }

    }
}
