/*
 * Holds per-user framework settings through ApplicationSettingsBase as one shared instance. Its
 * constructor upgrades settings from an earlier application version once, hooks application exit
 * to save, and makes sure Libraries is a list. Changes persist only through OnExit.
 */
namespace Intel.NORLAVEX.Framework
{
    using System.Configuration;
    using System.Collections.Generic;

    using System.Windows;
    using Intel.NORLAVEX.Framework.Library;

    using Intel.NORLAVEX.Common.Utilities;

    [SettingsGroupName("Framework")]
    internal class FrameworkAppSettings : System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Singleton instance of the AppSettings class.
        /// </summary>
        /// <remarks>You can bind to this singleton instance in XAML to access AppSettings properties.</remarks>
        public static FrameworkAppSettings Instance = new FrameworkAppSettings();

        /// <summary>
        /// Protected constructor to ensure singleton behavior.
        /// </summary>
        protected FrameworkAppSettings()
        {
            // UpgradeNeeded defaults to true, so a fresh user store triggers Upgrade; the flag is
            // cleared even when Upgrade throws.
            if (this.UpgradeNeeded)
            {
                try
                {
                    this.Upgrade();
                }
                catch { }

                this.UpgradeNeeded = false;
            }

            // Without a WPF Application there is no exit hook, so this class never saves the
            // settings.
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.Exit += OnExit;
            }

            var appUnderTest = Utilities.IsApplicationUnderTest();

            // Under test, stored libraries are replaced by an empty list, as is a missing or
            // wrongly typed value, so Libraries is not null after construction.
            if (appUnderTest || Libraries == null)
            {
                this.Libraries = new System.Collections.Generic.List<LibraryInfo>();
            }
        }

        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("true")]
        public bool UpgradeNeeded
        {
            get
            {
                return ((bool)(this["UpgradeNeeded"]));
            }
            set
            {
                this["UpgradeNeeded"] = value;
            }
        }

        /// <summary>
        /// Contains persistent information about the named libraries associated with a user
        /// </summary>
        [System.Configuration.UserScopedSetting()]
        public System.Collections.Generic.List<LibraryInfo> Libraries
        {
            get
            {
                return this["Libraries"] as List<LibraryInfo>;
            }
            set
            {
                this["Libraries"] = value;
            }
        }

        private void OnExit(object sender, ExitEventArgs e)
        {
            var appUnderTest = Utilities.IsApplicationUnderTest();

            // Under test nothing is saved, which keeps test runs from writing user settings.
            if (appUnderTest) return;

            try
            {
                this.Save();
            }
            catch { }
        }
    }
}
