// Stand-in for the telemetry server: the product names no server, so UploadData writes the
// recorded events to a CSV file in the user folder (FileUtilities.GetUserFolder: Documents\Telemetry,
// or Documents\<ApplicationName>\Telemetry with that app setting) instead of sending them anywhere.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.Common.Utilities;

namespace Intel.NORLAVEX.Common.TelemetryClass
{
    /// <summary>
    /// Counts feature use. The consent and the on/off switch are kept in the user settings; events
    /// are recorded only after InitTelemetry while telemetry is enabled and the agreement accepted.
    /// </summary>
    public class TelemetryClass
    {
        public enum AGREEMENT_DISPALY
        {
            NOT_DISPLAYED,
            ACCEPTED,
            REJECTED
        }

        private const string AGREEMENT_USER_SETTING_KEY = "TelemetryAgreement";
        private const string ENABLE_USER_SETTING_KEY = "TelemetryEnabled";
        private const string TELEMETRY_FOLDER_NAME = "Telemetry";

        private const string LICENSE_TEXT =
            "NORLAVEX can record how often its features are used (the feature name, a count, the time and the " +
            "application version) to help improve the product. No file contents, file names or personal " +
            "information are recorded. The records are kept on this computer, in the Telemetry folder of your " +
            "NORLAVEX documents.\r\n\r\nAccept to allow the recording, or Decline to turn it off.";

        private static readonly TelemetryClass _singleTelemetryObject = new TelemetryClass();

        private readonly List<string> _events = new List<string>();
        private DateTime? _sessionStart;

        public static TelemetryClass SingleTelemetryObject
        {
            get { return _singleTelemetryObject; }
        }

        public string APP_VERSION { get; set; }

        public AGREEMENT_DISPALY IS_AGREEMENT_DISPLAY
        {
            get
            {
                AGREEMENT_DISPALY value;
                return Enum.TryParse(UserSettings.GetValue(AGREEMENT_USER_SETTING_KEY), out value) ? value : AGREEMENT_DISPALY.NOT_DISPLAYED;
            }
            set { UserSettings.SetValue(AGREEMENT_USER_SETTING_KEY, value.ToString()); }
        }

        /// <summary>
        /// On until switched off; declining the agreement switches it off.
        /// </summary>
        public bool IS_TELEMETRY_ENABLE
        {
            get
            {
                var value = UserSettings.GetValue(ENABLE_USER_SETTING_KEY);
                return value.IsEmpty() || value.ToBoolean();
            }
            set { UserSettings.SetValue(ENABLE_USER_SETTING_KEY, value.ToString()); }
        }

        private bool IsRecording
        {
            get { return _sessionStart.HasValue && IS_TELEMETRY_ENABLE && IS_AGREEMENT_DISPLAY == AGREEMENT_DISPALY.ACCEPTED; }
        }

        /// <summary>
        /// Starts the recording session, if telemetry is enabled and agreed to.
        /// </summary>
        public void InitTelemetry()
        {
            if (IS_TELEMETRY_ENABLE && IS_AGREEMENT_DISPLAY == AGREEMENT_DISPALY.ACCEPTED && !_sessionStart.HasValue)
            {
                _sessionStart = DateTime.Now;
            }
        }

        public string GetLiceneseText()
        {
            return LICENSE_TEXT;
        }

        public void RecordTelemetryEvent(string name, int count)
        {
            RecordTelemetryEvent(name, count, 0);
        }

        public void RecordTelemetryEvent(string name, int count, int value)
        {
            if (!IsRecording)
            {
                return;
            }
            lock (_events)
            {
                _events.Add(string.Format(CultureInfo.InvariantCulture, "{0:s},{1},{2},{3}", DateTime.Now, StringUtils.CSVEncode(name), count, value));
            }
        }

        /// <summary>
        /// Writes the events recorded since the last upload to a new file and forgets them.
        /// </summary>
        public void UploadData()
        {
            List<string> lines;
            lock (_events)
            {
                if (_events.Count == 0)
                {
                    return;
                }
                lines = new List<string>
                {
                    string.Format(CultureInfo.InvariantCulture, "# Session {0:s}, version {1}", _sessionStart, APP_VERSION),
                    "Time,Event,Count,Value"
                };
                lines.AddRange(_events);
                _events.Clear();
            }
            var file = Path.Combine(FileUtilities.GetUserFolder(TELEMETRY_FOLDER_NAME),
                                    string.Format(CultureInfo.InvariantCulture, "Telemetry_{0:yyyy-MM-ddTHH-mm-ss-fff}.csv", DateTime.Now));
            File.WriteAllLines(file, lines);
        }
    }
}
