namespace Intel.NORLAVEX.Common {
    using System;
    using System.Configuration;
    using System.IO;

    using Extensions;

    /// <summary>
    /// Global settings.
    /// </summary>
    public static class ConfigSettings {
        /// <summary>
        /// Gets the default workspace folder name.
        /// </summary>
        public static string DefaultWorkspaceFolderName => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ConfigurationManager.AppSettings["ApplicationName"] ?? "Thermal Design Studio", "Workspace");

        /// <summary>
        /// Gets the results file name timestamp format.
        /// </summary>
        public static string ResultsFileNameTimestampFormat => Constants.DEFAULT_RESULTS_FILE_NAME_TIMESTAMP_FORMAT;

        /// <summary>
        /// Gets the name of the results folder name.
        /// </summary>
        public static string ResultsFolderName {
            get {
                // The setting is read on every access rather than cached here. A value that
                // IsEmpty reports as empty yields the default constant, so a blank entry in the
                // config file behaves like no entry at all.
                var resultsFolderAppSettingValue = ConfigurationManager.AppSettings["ResultsFolderName"];
                return !resultsFolderAppSettingValue.IsEmpty() ? resultsFolderAppSettingValue : Constants.DEFAULT_RESULTS_FOLDER_NAME;
            }
        }

        /// <summary>
        /// Gets the name of the results file.
        /// </summary>
        public static string ResultsFileName {
            get {
                // Base name, extension and folder are looked up independently, so overriding one
                // leaves the others at their defaults. The timestamp format has no config key and
                // is always the constant.
                var resultsFileNameAppSettingValue = ConfigurationManager.AppSettings["ResultsFileName"];
                return !resultsFileNameAppSettingValue.IsEmpty() ? resultsFileNameAppSettingValue : Constants.DEFAULT_RESULTS_FILE_NAME;
            }
        }

        /// <summary>
        /// Gets the results file extension.
        /// </summary>
        public static string ResultsFileExtension {
            get {
                var resultsFileExtensionAppSettingValue = ConfigurationManager.AppSettings["ResultsFileExtension"];
                // The default carries no leading dot, for example "csv"; a configured extension in
                // the same form stays interchangeable with it.
                return !resultsFileExtensionAppSettingValue.IsEmpty() ? resultsFileExtensionAppSettingValue : Constants.DEFAULT_RESULTS_FILE_EXTENSION;
            }
        }

        /// <summary>
        /// Gets the name of the characterization folder name.
        /// </summary>
        public static string CharacterizationFolderName {
            get {
                var characterizationFolderNameAppSettingValue = ConfigurationManager.AppSettings["CharacterizationFolderName"];
                return !characterizationFolderNameAppSettingValue.IsEmpty() ? characterizationFolderNameAppSettingValue : Constants.DEFAULT_CHARACTERIZATION_FOLDER_NAME;
            }
        }

        /// <summary>
        /// Gets the characterization file extension.
        /// </summary>
        public static string CharacterizationFileExtension {
            get {
                // Characterization, PowerBoss characterization, policy, profile definition and
                // power envelope defaults all use "xml", while results and power profiles default
                // to "csv".
                var characterizationFileExtensionAppSettingValue = ConfigurationManager.AppSettings["CharacterizationFileExtension"];
                return !characterizationFileExtensionAppSettingValue.IsEmpty() ? characterizationFileExtensionAppSettingValue : Constants.DEFAULT_CHARACTERIZATION_FILE_EXTENSION;
            }
        }

        /// <summary>
        /// Gets the power boss characterization folder name.
        /// </summary>
        public static string PowerBossCharacterizationFolderName {
            get {
                var powerbossCharacterizationFolderNameAppSettingValue = ConfigurationManager.AppSettings["PowerBossCharacterizationFolderName"];
                return !powerbossCharacterizationFolderNameAppSettingValue.IsEmpty() ? powerbossCharacterizationFolderNameAppSettingValue : Constants.DEFAULT_POWERBOSS_CHARACTERIZATION_FOLDER_NAME;
            }
        }

        /// <summary>
        /// Gets the power boss characterization file extension.
        /// </summary>
        public static string PowerBossCharacterizationFileExtension {
            get {
                var powerbossCharacterizationFileExtensionAppSettingValue = ConfigurationManager.AppSettings["PowerBossCharacterizationFileExtension"];
                return !powerbossCharacterizationFileExtensionAppSettingValue.IsEmpty() ? powerbossCharacterizationFileExtensionAppSettingValue : Constants.DEFAULT_POWERBOSS_CHARACTERIZATION_FILE_EXTENSION;
            }
        }

        /// <summary>
        /// Gets the thermal management policy folder name.
        /// </summary>
        public static string ThermalManagementPolicyFolderName {
            get {
                var thermalManagementPolicyFolderNameAppSettingValue = ConfigurationManager.AppSettings["ThermalManagementPolicyFolderName"];
                return !thermalManagementPolicyFolderNameAppSettingValue.IsEmpty() ? thermalManagementPolicyFolderNameAppSettingValue : Constants.DEFAULT_THERMAL_MANAGEMENT_POLICY_FOLDER_NAME;
            }
        }

        /// <summary>
        /// Gets the thermal management policy file extension.
        /// </summary>
        public static string ThermalManagementPolicyFileExtension {
            get {
                var thermalManagementPolicyFileExtensionAppSettingValue = ConfigurationManager.AppSettings["ThermalManagementPolicyFileExtension"];
                return !thermalManagementPolicyFileExtensionAppSettingValue.IsEmpty() ? thermalManagementPolicyFileExtensionAppSettingValue : Constants.DEFAULT_THERMAL_MANAGEMENT_POLICY_FILE_EXTENSION;
            }
        }

        /// <summary>
        /// Gets the power profile folder name.
        /// </summary>
        public static string PowerProfileFolderName {
            get {
                // This key is "PowerProfileFolder", without the "Name" suffix the other folder
                // keys use; the config file must spell it exactly so, or the default is used.
                var powerProfileFolderNameAppSettingValue = ConfigurationManager.AppSettings["PowerProfileFolder"];
                return !powerProfileFolderNameAppSettingValue.IsEmpty() ? powerProfileFolderNameAppSettingValue : Constants.DEFAULT_POWER_PROFILE_FOLDER;
            }
        }

        /// <summary>
        /// Gets the power profile file extension.
        /// </summary>
        public static string PowerProfileFileExtension {
            get {
                var powerProfileFileExtensionAppSettingValue = ConfigurationManager.AppSettings["PowerProfileFileExtension"];
                return !powerProfileFileExtensionAppSettingValue.IsEmpty() ? powerProfileFileExtensionAppSettingValue : Constants.DEFAULT_POWER_PROFILE_FILE_EXTENSION;
            }
        }

        /// <summary>
        /// Gets the power profile definition folder name.
        /// </summary>
        public static string PowerProfileDefinitionFolderName {
            get {
                // Power profile definitions have their own folder and "xml" extension, separate
                // from power profiles, which default to "Power Profiles" and "csv".
                var powerProfileDefinitionFolderNameAppSettingValue = ConfigurationManager.AppSettings["PowerProfileDefinitionFolderName"];
                return !powerProfileDefinitionFolderNameAppSettingValue.IsEmpty() ? powerProfileDefinitionFolderNameAppSettingValue : Constants.DEFAULT_POWER_PROFILE_DEFINITION_FOLDER;
            }
        }

        /// <summary>
        /// Gets the power profile definition file extension.
        /// </summary>
        public static string PowerProfileDefinitionFileExtension {
            get {
                var powerProfileDefinitionFileExtensionAppSettingValue = ConfigurationManager.AppSettings["PowerProfileDefinitionFileExtension"];
                return !powerProfileDefinitionFileExtensionAppSettingValue.IsEmpty() ? powerProfileDefinitionFileExtensionAppSettingValue : Constants.DEFAULT_POWER_PROFILE_DEFINITION_FILE_EXTENSION;
            }
        }

        /// <summary>
        /// Gets the name of the power envelope calculator session folder.
        /// </summary>
        public static string PowerEnvelopeCalculatorSessionFolderName {
            get {
                var resultsFolderAppSettingValue = ConfigurationManager.AppSettings["PowerEnvelopeCalculatorSessionFolderName"];
                return !resultsFolderAppSettingValue.IsEmpty() ? resultsFolderAppSettingValue : Constants.DEFAULT_POWER_ENVELOPE_SESSION_FOLDER;
            }
        }

        /// <summary>
        /// Gets the power envelope results file extension.
        /// </summary>
        public static string PowerEnvelopeResultsFileExtension {
            get {
                var powerEnvelopeResultsFileExtensionAppSettingValue = ConfigurationManager.AppSettings["PowerEnvelopeResultsFileExtension"];
                return !powerEnvelopeResultsFileExtensionAppSettingValue.IsEmpty() ? powerEnvelopeResultsFileExtensionAppSettingValue : Constants.DEFAULT_POWER_ENVELOPE_RESULTS_FILE_EXTENSION;
            }
        }

        /// <summary>
        /// Gets the name of the curve fit results folder name.
        /// </summary>
        public static string CurveFitResultsFolderName {
            get {
                var curveFitResultsFolderNameAppSettingValue = ConfigurationManager.AppSettings["CurveFitResultsFolderName"];
                // Curve fit results have a folder setting only; this class defines no extension
                // for them.
                return !curveFitResultsFolderNameAppSettingValue.IsEmpty() ? curveFitResultsFolderNameAppSettingValue : Constants.DEFAULT_CURVE_FIT_RESULTS_FOLDER;
            }
        }

        /// <summary>
        /// Gets the layout image folder URI folder string.
        /// </summary>
        public static string LayoutImageFolderUriString {
            get {
                // The missing-image file name is appended to this value by plain string
                // concatenation, so an override must end with a slash as the default does; "dir"
                // plus "x.png" would give "dirx.png".
                var layoutImageFolderUriAppSettingValue = ConfigurationManager.AppSettings["LayoutImageFolderUri"];
                return !layoutImageFolderUriAppSettingValue.IsEmpty() ? layoutImageFolderUriAppSettingValue : Constants.DEFAULT_LAYOUT_IMAGE_FOLDER_URI;
            }
        }

        /// <summary>
        /// Gets the missing image URI.
        /// </summary>
        public static Uri MissingLayoutImageUri {
            get {
                var missingLayoutImageFilenameAppSettingValue = ConfigurationManager.AppSettings["MissingLayoutImageFilename"];
                // With no file name configured, a relative pack-style URI into the Common
                // assembly's Images folder is used. Otherwise folder and file name together must
                // form an absolute URI, or the Uri constructor throws UriFormatException each time
                // this property is read.
                var missingLayoutImageUri = missingLayoutImageFilenameAppSettingValue.IsEmpty()
                    ? new Uri(Constants.MISSING_LAYOUT_IMAGE_RELATIVE_URI, UriKind.Relative)
                    : new Uri(LayoutImageFolderUriString + missingLayoutImageFilenameAppSettingValue, UriKind.Absolute);
                return missingLayoutImageUri;
            }
        }
    }
}
