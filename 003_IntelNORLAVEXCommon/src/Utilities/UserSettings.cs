/*
 * Keeps user-scoped key/value strings in a StringDictionary stored through .NET application
 * settings under the key XamlPersist. A single Settings instance is created lazily on first access
 * of Dictionary and shared by every member. GetValue and SetValue only touch the in-memory
 * dictionary, and Persist saves it. Reload swaps in a fresh instance, so later reads come from
 * what that instance loads.
 */
namespace Intel.NORLAVEX.Common.Utilities
{
    using System;
    using System.Configuration;

    public static class UserSettings
    {
        [SettingsGroupName("AppPersist")]
        private sealed class Settings : ApplicationSettingsBase
        {
            internal Settings(String settingsKey) : base(settingsKey) { }

            [UserScopedSettingAttribute()]
            public StringDictionary Dictionary
            {
                get
                {
                    // The setting has no default, so it reads null until something is stored; an
                    // empty dictionary is created and stored here so additions become part of the
                    // saved setting.
                    if (this["Dictionary"] == null)
                    {
                        this["Dictionary"] = new StringDictionary();
                    }
                    return ((StringDictionary)(this["Dictionary"]));
                }
            }
        }

        private static Settings _settings = null;
        public static string GetValue(string key)
        {
            // A missing key yields an empty string rather than null or an exception.
            string value = string.Empty;

            if (Dictionary.ContainsKey(key)) 
                value = Dictionary[key];

            return value;

        }

        public static void SetValue(String key, string value)
        {
            Dictionary[key] = value;
        }

        public static void Persist()
        {
            // Reading Dictionary creates _settings as a side effect; the empty statement exists
            // only to trigger that.
            if (_settings == null)
                if (Dictionary != null) ; // initializes instance
            
            if (_settings != null)
                _settings.Save();
        }

        public static void Reset()
        {
            if (_settings == null)
                if (Dictionary != null) ; // initializes instance

            if (_settings != null)
            {
                // Reset returns the setting to its default, under which the getter supplies a new
                // empty dictionary; Save then stores the reset state.
                _settings.Reset();
                _settings.Save();
            }
        }

        public static void Reload()
        {
            _settings = new Settings("XamlPersist");
        }

        public static StringDictionary Dictionary
        {
            get
            {
                if (_settings == null)
                    _settings = new Settings("XamlPersist");
                return _settings.Dictionary;
            }
        }
    }
}
