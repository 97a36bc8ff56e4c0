/*
 * Stores user-scoped settings through ApplicationSettingsBase under the "AppModule" group, shared
 * through the static Instance. The constructor runs Upgrade once when UpgradeNeeded is set, hooks
 * Application exit to save, and makes sure the workspace MRU list exists with a capacity of 5.
 * Under test, the MRU list starts empty and nothing is saved on exit. The LastUpdateCheck and
 * SkipUpdateVersion getters fall back to a value when the stored one cannot be cast.
 */
using System;
using System.Configuration;
using Intel.NORLAVEX.Common.Utilities;
using System.Windows;

namespace Intel.NORLAVEX
{
    [SettingsGroupName("AppModule")]
    public class AppSettings : ApplicationSettingsBase
    {
        #region Application settings

        /// <summary>
        /// The default of true makes the first load with fresh settings run Upgrade; the
        /// constructor then sets it to false.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("true")]
        public Boolean UpgradeNeeded
        {
            get { return (Boolean)this["UpgradeNeeded"];  }
            set { this["UpgradeNeeded"] = value; }
        }

        [UserScopedSetting]
        public MRUList<String> WorkspacesMRU
        {
            get { return this["WorkspacesMRU"] as MRUList<String>; }
            set { this["WorkspacesMRU"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1/1/2010")]
        public DateTime LastUpdateCheck
        {
            // If the stored value cannot be cast, the current time is returned instead.
            get
            {
                try
                {
                    DateTime last = (DateTime)this["LastUpdateCheck"];

                    return last;
                }
                catch
                {
                    return DateTime.Now;
                }
            }
            set { this["LastUpdateCheck"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0.0.0.0")]
        public Version SkipUpdateVersion
        {
            // A cast failure returns 0.0.0.0. CheckForUpdates compares against this value to
            // exclude one version.
            get 
            {
                try
                {
                    return (Version)this["SkipUpdateVersion"];
                }
                catch { }

                return new Version(0, 0, 0, 0);
            }
            set { this["SkipUpdateVersion"] = value;  }
        }

        [UserScopedSetting]
        [DefaultSettingValue("true")]
        public Boolean ReminderNeeded
        {
            get { return (Boolean)this["ReminderNeeded"]; }
            set { this["ReminderNeeded"] = value; }
        }
        #endregion
      
        /// <summary>
        /// Created when the type is first used. The constructor subscribes to
        /// Application.Current.Exit, so a WPF Application must already exist by then.
        /// </summary>
        public static AppSettings Instance = new AppSettings();

        protected AppSettings()
        {
            if (UpgradeNeeded)
            {
                try
                {
                    this.Upgrade();
                }
                catch
                {
                }

                UpgradeNeeded = false;
            }

            Application.Current.Exit += OnExit;

            bool underTest = Utilities.IsApplicationUnderTest();

            // Under test the list is replaced with an empty one on every start, so the test
            // workspace path is never overridden.
            if (underTest || WorkspacesMRU==null)
            {
                WorkspacesMRU = new MRUList<String>();
            }

            if (underTest)
            {
                LastUpdateCheck = DateTime.Now;
            }
            // The capacity is set after loading, so a deserialized list also gets it.
            WorkspacesMRU.MaxSize = 5;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnExit(object sender, ExitEventArgs e)
        {
            // Test runs never persist settings, and save failures on exit are swallowed.
            if (Utilities.IsApplicationUnderTest())
            {
                return;
            }
            try
            {
                Save();
            }
            catch
            { }
        }
    }
}
