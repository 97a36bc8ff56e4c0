/*
 * Scans DeploymentDirectory for installer files whose names match FileMatchExpression and whose
 * named VERSION group is newer than Version. It then offers the best match on the UI thread and,
 * if the user accepts, runs it elevated and shuts the application down. UpdateApplication stamps
 * LastUpdateCheck, subscribes OnUpdateAvailable once and starts the scan on a BackgroundWorker.
 * UpdateFound can therefore fire on a worker thread, which is why OnUpdateAvailable re-posts
 * itself to the dispatcher. The SkipUpdateVersion and ReminderNeeded settings filter what is
 * offered.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;

namespace Intel.NORLAVEX
{
    public class ApplicationUpdater
    {
        public delegate void UpdateFoundHandler(string path, Version version);

        /// <summary>
        /// The backing delegate lets CheckForUpdates test for subscribers and invoke them directly.
        /// </summary>
        private UpdateFoundHandler UpdateFoundEvent;

        public event UpdateFoundHandler UpdateFound
        {
            add { UpdateFoundEvent += value; }
            remove { UpdateFoundEvent -= value; }
        }

        public String DeploymentDirectory { get; set; }

        /// <summary>
        /// The pattern must define a group named VERSION. For example,
        /// "Setup_(?&lt;VERSION&gt;[\d.]+)\.exe" matched against "Setup_2.1.0.exe" yields "2.1.0".
        /// </summary>
        public String FileMatchExpression { get; set; }

        public Version Version { get; set; }

        public void CheckForUpdatesAsync()
        {
            BackgroundWorker background = new BackgroundWorker();
            
            // DoWork runs on a thread-pool thread; CheckForUpdates catches its own exceptions
            // there.
            background.DoWork += (sender, args) =>  CheckForUpdates();

            background.RunWorkerAsync();
        }

        public void CheckForUpdates()
        {
            // The search starts from the current version, and a candidate replaces the best so far
            // only when it is strictly greater and not the skipped version. With current 1.0,
            // files 1.2 and 1.5 and 1.5 skipped, 1.2 is chosen.
            Version selected = Version;
            String path = null;

            try
            {
                Regex expression = new Regex(FileMatchExpression);

                String[] candidates = Directory.GetFiles(DeploymentDirectory);

                foreach (String candidate in candidates)
                {
                    Match match = expression.Match(Path.GetFileName(candidate));

                    if (match.Success)
                    {
                        String candidate_version = match.Groups["VERSION"].Value;

                        // A captured value that is not a valid version throws, which aborts the
                        // whole scan with no event.
                        Version version = new Version(candidate_version);

                        if (version > selected && version != AppSettings.Instance.SkipUpdateVersion)
                        {
                            selected = version;
                            path = candidate;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("-E- CheckForUpdates() failed: " + e.Message);

                return;
            }

            // The event fires only when some candidate beat the current version.
            if (path != null && UpdateFoundEvent != null)
                UpdateFoundEvent(path, selected);
        }

        public void UpdateApplication()
        {
            DateTime last = AppSettings.Instance.LastUpdateCheck;
            AppSettings.Instance.LastUpdateCheck = DateTime.Now;

            // Removing before adding keeps a single subscription across repeated calls.
            UpdateFound -= OnUpdateAvailable;
            UpdateFound += OnUpdateAvailable;

            CheckForUpdatesAsync();
        }

        /// <summary>
        /// Displays the update available dialog to the user, and starts the installer after confirmation.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="version"></param>
        private void OnUpdateAvailable(String path, Version version)
        {
            // Calls from a worker thread are posted to the UI dispatcher at idle priority and
            // handled there.
            if (Application.Current.Dispatcher.Thread != System.Threading.Thread.CurrentThread)
            {
                Application.Current.Dispatcher.InvokeAsync(() => OnUpdateAvailable(path, version), DispatcherPriority.ApplicationIdle);

                return;
            }

            // Once ReminderNeeded is false, no further update dialogs appear.
            if (AppSettings.Instance.ReminderNeeded == false)
                return;

            UpdateAvailableDlg window = new UpdateAvailableDlg(version);

            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            
            // The dialog is modeless, so the user's choice arrives later through this callback
            // along with the captured path and version.
            window.UpdateRequested += (result, ignore, reminder) => OnUpdateDlg(result, ignore, path, version, reminder);
            
            window.Show();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="result"></param>
        /// <param name="ignore"></param>
        /// <param name="path"></param>
        /// <param name="version"></param>
        private void OnUpdateDlg(bool result, bool ignore, String path, Version version, bool reminder)
        {
            // update postponed
            if (!result)
            {
                // next time the current version is on skip
                if (ignore)
                    AppSettings.Instance.SkipUpdateVersion = version;

                return;
            }

            // The reminder preference is stored only when the user accepts the update.
            AppSettings.Instance.ReminderNeeded = reminder;

            // execute the installer
            try
            {
                // The "runas" verb requests elevation, and it takes effect only with
                // UseShellExecute set to true.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true, Verb = "runas" });
            }
            catch (Exception e)
            {
                // user probably cancelled the UAC consent dialog
                MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);

                return;
            }

            // Shutdown is reached only after Process.Start succeeds; on failure the application
            // keeps running.
            Application.Current.Shutdown();
        }
    }
}
