/*
 * Keeps the user's selected trace names per trace type, together with a platform characterization
 * filename, and persists them in two user settings. The selection is stored as one string of the
 * form Type=name+name|Type=name, with the separator characters inside names percent-escaped. The
 * lazily created SavedInstance is the one that writes to settings. Other instances load the stored
 * values when constructed and, on Save, hand their values to SavedInstance.
 */
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.TTC.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Intel.NORLAVEX.TTC.Models
{
    public class TraceSelectionPrefs
    {
        private const string SELECTED_TRACES_USER_SETTING_KEY = "SelectedTracePlatform";
        private const string SELECTED_TRACES_PLATFORM_USER_SETTING_KEY = "SelectedTracesForPlatform";

        private static TraceSelectionPrefs _singleton;

        public string PlatformCharacterizationFilename { get; set; }
        public Dictionary<TransientTraceType, List<string>> TracesByType { get; set; }
        public bool NeedsInitialization { get; set; }
        /// <summary>
        /// Reference comparison: true only for the shared instance itself.
        /// </summary>
        public bool IsSavedInstance { get { return this == TraceSelectionPrefs.SavedInstance; } }
        /// <summary>
        /// Created on first access, which loads from settings, and returned unchanged afterwards.
        /// </summary>
        public static TraceSelectionPrefs SavedInstance { get { return _singleton ?? (_singleton = new TraceSelectionPrefs()); } }

        public TraceSelectionPrefs()
        {
            Load();
            // Load turns a missing filename setting into "", so an instance needs initialization
            // until a filename has been saved.
            NeedsInitialization = PlatformCharacterizationFilename.Equals("");
        }

        private string Escape(string inStr)
        {
            // For example, "a|b=c" becomes "a%7Cb%3Dc", so names cannot break the entry and list
            // separators.
            return inStr.Replace("|", "%7C").Replace("=", "%3D").Replace("+", "%2B");
        }

        private string Unescape(string inStr)
        {
            return inStr.Replace("%7C", "|").Replace("%3D", "=").Replace("%2B", "+");
        }

        private void Load()
        {
            PlatformCharacterizationFilename = UserSettings.GetValue(SELECTED_TRACES_PLATFORM_USER_SETTING_KEY) ?? "";
            TracesByType = new Dictionary<TransientTraceType, List<string>>();

            string storedPrefs = UserSettings.GetValue(SELECTED_TRACES_USER_SETTING_KEY) ?? "";
            if (storedPrefs.Length == 0) { return; }

            // Entries whose key is not a TransientTraceType name, or that lack '=', are skipped,
            // and a repeated key overwrites the earlier one. For example, T=x+y%2Bz, where T is a
            // trace type name, gives T → [x, y+z].
            string[] prefs = storedPrefs.Split('|');
            foreach (string s in prefs)
            {
                string[] kvp = s.Split('=');
                TransientTraceType type;
                if (Enum.TryParse(kvp[0], out type) && kvp.Length > 1)
                {
                    // An empty list saved as "T=" splits into one empty string, so it loads back
                    // as a list holding one empty name.
                    TracesByType[type] = kvp[1].Split('+').Select(Unescape).ToList();
                }
            }
        }

        private void SaveToPrefs()
        {
            var sb = new StringBuilder();
            foreach (var kvp in TracesByType)
            {
                if (sb.Length > 0) { sb.Append("|"); }
                List<string> escapedTraces = kvp.Value.Select(Escape).ToList();
                string traceList = String.Join("+", escapedTraces);
                // The enum key is written as its name, which Enum.TryParse in Load reads back.
                sb.Append(kvp.Key).Append("=").Append(traceList);
            }

            UserSettings.SetValue(SELECTED_TRACES_PLATFORM_USER_SETTING_KEY, PlatformCharacterizationFilename);
            UserSettings.SetValue(SELECTED_TRACES_USER_SETTING_KEY, sb.ToString());
        }

        public void Save()
        {
            // Other instances copy the filename and pass their own dictionary reference, not a
            // copy, to SavedInstance. The recursive Save then takes the else branch and writes to
            // settings.
            if (this != TraceSelectionPrefs.SavedInstance)
            {
                TraceSelectionPrefs.SavedInstance.PlatformCharacterizationFilename = PlatformCharacterizationFilename;
                TraceSelectionPrefs.SavedInstance.TracesByType = TracesByType;
                TraceSelectionPrefs.SavedInstance.Save();
            }
            else
            {
                SaveToPrefs();
            }
        }

        public void Reset()
        {
            PlatformCharacterizationFilename = "";
            TracesByType = new Dictionary<TransientTraceType, List<string>>();
            Save();
            // Reset also overwrites the stored settings with empty values before marking the
            // instance for initialization.
            NeedsInitialization = true;
        }

        /// <summary>
        /// Makes sure a list exists for the item's type, even when removing. A selected item's name
        /// is added at most once, and an unselected item's first matching name is removed.
        /// </summary>
        public void AddRemoveTrace(Models.TransientTraceItem item)
        {
            if (!TracesByType.ContainsKey(item.TraceType))
            {
                TracesByType[item.TraceType] = new List<string>();
            }
            if (item.IsSelected)
            {
                if (!TracesByType[item.TraceType].Contains(item.Name)) { TracesByType[item.TraceType].Add(item.Name); }
            }
            else
            {
                TracesByType[item.TraceType].Remove(item.Name);
            }
        }

    }
}
