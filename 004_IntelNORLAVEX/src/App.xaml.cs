/*
 * Starts the WPF application. It registers a dispatcher exception handler and a message box
 * service, then runs the Prism MEF bootstrapper, which composes the shell and modules and sets the
 * main window. After that it wires the progress dialog service, shows the window and checks for
 * updates. If the bootstrapper throws, the error is shown and the application shuts down without
 * showing a window. On exit, user settings are saved and the handler is detached.
 */
using System;
using System.Windows;
using Intel.NORLAVEX.Framework;
using Intel.NORLAVEX.TTC.Controls;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.Common.Interfaces;

namespace Intel.NORLAVEX
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Created in OnStartup, and its container supplies every service that
        /// CreateApplicationServices resolves.
        /// </summary>
        private Bootstrapper mBootstrapper;
        private ProgressDialogService _ProgressDlgService;

        //
        // Returns the full version number in x.y format.
        //
        public string Version
        {
            get
            {
                Version version = this.FullVersion;
                return String.Format("{0}.{1}", version.Major, version.Minor);
            }
        }

        public System.Version FullVersion
        {
            get
            {
                return this.GetType().Assembly.GetName().Version;
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Attached before the bootstrapper runs, so later dispatcher exceptions show a message
            // instead of ending the process.
            DispatcherUnhandledException += OnDispatcherUnhandledException;

            // Register early on
            ServiceLocator.Register<IMessageBoxService>(new MessageBoxService());

            mBootstrapper = new Bootstrapper();

            try
            {
                mBootstrapper.Run();
            }
            catch (Exception ex)
            {
                ServiceLocator.Get<IMessageBoxService>().ShowError("Unhandled Exception", ex.Message, ex);

                // Quit! Something is pretty bad and we can't recover
                Shutdown();

                // Returning here skips showing MainWindow, which may never have been set if Run
                // failed.
                return;
            }

            // Must follow a successful Run, because it resolves services from the bootstrapper's
            // container.
            CreateApplicationServices();

            this.MainWindow.Show();

            CheckForUpdates();
        }
        


        void CreateApplicationServices()
        {
            var monitoring_service = mBootstrapper.ServiceLocator.GetInstance<IMonitoringService>();

            //create progress dialog service
            _ProgressDlgService = new ProgressDialogService();
            _ProgressDlgService.TaskMgr = mBootstrapper.ServiceLocator.GetInstance<ITaskManager>();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            UserSettings.Persist();

            DispatcherUnhandledException -= OnDispatcherUnhandledException;
            base.OnExit(e);
        }

        static void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            ServiceLocator.Get<IMessageBoxService>().ShowError("Unhandled Exception", e.Exception.Message, e.Exception);

            // Marking the exception handled keeps the application running after the message is
            // shown.
            e.Handled = true;
        }

        private void CheckForUpdates()
        {
            if (Utilities.IsExternalRelease())
                return;

            ApplicationUpdater updater = new ApplicationUpdater();
            updater.Version = this.FullVersion;
            updater.DeploymentDirectory = @"\\deploy.example\PTDS";
            // The named VERSION group captures a three-part number from each matching installer
            // file name.
            updater.FileMatchExpression = @"^Power and Thermal Design Studio-(?<VERSION>\d+\.\d+\.\d+)\.exe";
            updater.UpdateApplication();
        }
    }
}
