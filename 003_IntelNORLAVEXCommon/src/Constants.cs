namespace Intel.NORLAVEX.Common {
    /// <summary>
    /// Global enums and constants.
    /// </summary>
    public static class Constants {
        /// <summary>
        /// Indicates whether this is an external release.
        /// </summary>
        public const bool EXTERNAL_RELEASE = true;

        /// <summary>
        /// The documentation URI.
        /// </summary>
        public const string DOCUMENTATION_URI = @"https://docs.example/ThermalDesignStudio";

        /// <summary>
        /// The URI to the bug / enhancement ticket submission page.
        /// </summary>
        public const string SUBMIT_TICKET_URI = @"https://tickets.example/appstore/article/#/client_platf.bug";

        /// <summary>
        /// The default download folder.
        /// </summary>
        public const string DEFAULT_DEPLOYMENT_FOLDER = @"\\fileserver.example\PTDS";

        /// <summary>
        /// The default installer file name.
        /// </summary>
        public const string DEFAULT_DEPLOYMENT_FILE_NAME = @"^Power and Thermal Design Studio-(?<VERSION>\d+\.\d+\.\d+)\.exe";

        /// <summary>
        /// The default results file name timestamp format.
        /// </summary>
        public const string DEFAULT_RESULTS_FILE_NAME_TIMESTAMP_FORMAT = @"MM-dd-yyyy_HH.mm.ss";

        /// <summary>
        /// The default name of the results folder name.
        /// </summary>
        public const string DEFAULT_RESULTS_FOLDER_NAME = @"Calculated Results";

        /// <summary>
        /// The default name of the results file.
        /// </summary>
        public const string DEFAULT_RESULTS_FILE_NAME = @"CalculatedResults";

        /// <summary>
        /// The default results file extension.
        /// </summary>
        public const string DEFAULT_RESULTS_FILE_EXTENSION = @"csv";

        /// <summary>
        /// The default name of the characterization folder name.
        /// </summary>
        public const string DEFAULT_CHARACTERIZATION_FOLDER_NAME = @"Characterizations";

        /// <summary>
        /// The default characterization file extension.
        /// </summary>
        public const string DEFAULT_CHARACTERIZATION_FILE_EXTENSION = @"xml";

        /// <summary>
        /// The default name of the powerboss characterization folder name.
        /// </summary>
        public const string DEFAULT_POWERBOSS_CHARACTERIZATION_FOLDER_NAME = @"PowerBossCharacterizations";

        /// <summary>
        /// The default powerboss characterization file extension.
        /// </summary>
        public const string DEFAULT_POWERBOSS_CHARACTERIZATION_FILE_EXTENSION = @"xml";

        /// <summary>
        /// The default name of the thermal management policy folder name.
        /// </summary>
        public const string DEFAULT_THERMAL_MANAGEMENT_POLICY_FOLDER_NAME = @"Thermal Management Policies";

        /// <summary>
        /// The default thermal management policy file extension.
        /// </summary>
        public const string DEFAULT_THERMAL_MANAGEMENT_POLICY_FILE_EXTENSION = @"xml";

        /// <summary>
        /// The default power profile folder.
        /// </summary>
        public const string DEFAULT_POWER_PROFILE_FOLDER = @"Power Profiles";

        /// <summary>
        /// The default name of the power profile definition folder.
        /// </summary>
        public const string DEFAULT_POWER_PROFILE_DEFINITION_FOLDER = @"Power Profile Definitions";

        /// <summary>
        /// The default power profile file extension.
        /// </summary>
        public const string DEFAULT_POWER_PROFILE_FILE_EXTENSION = @"csv";

        /// <summary>
        /// The default name of the power profile definition file extension.
        /// </summary>
        public const string DEFAULT_POWER_PROFILE_DEFINITION_FILE_EXTENSION = @"xml";

        /// <summary>
        /// The default name of the power envelope calculator session folder.
        /// </summary>
        public const string DEFAULT_POWER_ENVELOPE_SESSION_FOLDER = @"Power Envelope Calculator Sessions";

        /// <summary>
        /// The default power envelope results file extension.
        /// </summary>
        public const string DEFAULT_POWER_ENVELOPE_RESULTS_FILE_EXTENSION = @"xml";

        /// <summary>
        /// The default name of the curve fit results folder name.
        /// </summary>
        public const string DEFAULT_CURVE_FIT_RESULTS_FOLDER = @"Curve Fitting Runs";

        /// <summary>
        /// The default layout image folder URI.
        /// </summary>
        public const string DEFAULT_LAYOUT_IMAGE_FOLDER_URI = @"http://layouts.example/ttc-data/";

        /// <summary>
        /// The relative URI of the missing layout image.
        /// </summary>
        public const string MISSING_LAYOUT_IMAGE_RELATIVE_URI = @"/Common;component/Images/nolayout.png";

        /// <summary>
        /// The name for the 'Ambient' column 
        /// </summary>
        public const string AMBIENT_TEMPERATURE_COLUMN_NAME = @"Ambient";

        /// <summary>
        /// The name for the 'Comment' column 
        /// </summary>
        public const string COMMENT_COLUMN_NAME = @"Comment";

        /// <summary>
        /// The name for the 'Thresholds' series 
        /// </summary>
        public const string THRESHOLD_SERIES_NAME = @"Thresholds";

        /// <summary>
        /// The name for the 'Thermal Events' column 
        /// </summary>
        public const string THERMAL_EVENTS_COLUMN_NAME = @"Thermal Events";

        /// <summary>
        /// The name for no TMP selected 
        /// </summary>
        public const string NO_THERMAL_MANAGEMENT_POLICY_NAME = @"None";

        /// <summary>
        /// The line style names
        /// </summary>
        public static readonly string[] LineStyleNames = {null, @"SolidPolyLineStyle", @"DashDotPolyLineStyle", @"LongDashDotDotPolyLineStyle"}; // Line style none, solid, dashdot, longdashdotdot

        /// <summary>
        /// The line legend style names
        /// </summary>
        public static readonly string[] LineLegendStyleNames = {null, @"SolidLineLegendItemStyle", @"DashDotLineLegendItemStyle", @"LongDashDotDotLineLegendItemStyle"};

        /// <summary>
        /// The line legend horizontal style names
        /// </summary>
        public static readonly string[] LineLegendHorizontalStyleNames = {null, @"SolidLineLegendHorizontalItemStyle"};

        /// <summary>
        /// The scatter style names
        /// </summary>
        public static readonly string[] ScatterStyleNames = {null, @"ScatterDiamondDataPointStyle", @"ScatterCircleDataPointStyle", @"ScatterSquareDataPointStyle"}; // Non-threshold Scatter Style definitions

        /// <summary>
        /// The scatter legend style names
        /// </summary>
        public static readonly string[] ScatterLegendStyleNames = {null, @"ScatterDiamondLegendItemStyle", @"ScatterCircleLegendItemStyle", @"ScatterSquareLegendItemStyle"}; // Non-threshold Scatter Legend style definitions

        /// <summary>
        /// The threshold scatter style names
        /// </summary>
        public static readonly string[] ThresholdScatterStyleNames = {@"ScatterBlueDiamondDataPointStyle", @"ScatterGreenDiamondDataPointStyle", @"ScatterVioletDiamondDataPointStyle", @"ScatterSalmonDiamondDataPointStyle", @"ScatterSlateBlueDiamondDataPointStyle", @"ScatterDiamondDataPointStyle"}; // Threshold Scatter Style definitions

        /// <summary>
        /// The threshold scatter legend style names
        /// </summary>
        public static readonly string[] ThresholdScatterLegendStyleNames = {@"ScatterBlueDiamondLegendItemStyle", @"ScatterGreenDiamondLegendItemStyle", @"ScatterVioletDiamondLegendItemStyle", @"ScatterSalmonDiamondLegendItemStyle", @"ScatterSlateBlueDiamondLegendItemStyle", @"ScatterDiamondLegendItemStyle"}; // Threshold Scatter Legend style definitions

        /// <summary>
        /// The maximum coefficient count.
        /// </summary>
        public const int MAX_COEFFICIENT_COUNT = 6;

        /// <summary>
        /// The maximum number of results we will charted at one time.
        /// </summary>
        public const int MAX_CHARTED_RESULTS = 3;

        /// <summary>
        /// The duty cycle default high duration.
        /// </summary>
        public const int DUTY_CYCLE_DEFAULT_HIGH_DURATION = 5;

        /// <summary>
        /// The duty cycle default low duration.
        /// </summary>
        public const int DUTY_CYCLE_DEFAULT_LOW_DURATION = 5;

        /// <summary>
        /// The name of the Soc T Max sensor threshold.
        /// </summary>
        public const string SENSOR_THRESHOLD_SOC_T_MAX_NAME = @"Soc Tj Max";

        /// <summary>
        /// The SoC trace name for T Max sensor threshold.
        /// </summary>
        public const string SENSOR_THRESHOLD_SOC_T_MAX_TRACE_NAME = @"SoC";

        /// <summary>
        /// The default Soc sensor threshold value.
        /// </summary>
        public const string SENSOR_THRESHOLD_SOC_T_MAX_VALUE = @"105";

        /// <summary>
        /// The name of the Display T Max sensor threshold.
        /// </summary>
        public const string SENSOR_THRESHOLD_DISPLAY_T_MAX_NAME = @"Display T Max";

        /// <summary>
        /// The default Display sensor threshold value.
        /// </summary>
        public const string SENSOR_THRESHOLD_DISPLAY_T_MAX_VALUE = @"40";

        /// <summary>
        /// The name of the Back T Max sensor threshold.
        /// </summary>
        public const string SENSOR_THRESHOLD_BACK_T_MAX_NAME = @"Back T Max";

        /// <summary>
        /// The default Back sensor threshold value.
        /// </summary>
        public const string SENSOR_THRESHOLD_BACK_T_MAX_VALUE = @"45";

        /// <summary>
        /// The key used in user settings to save the selected characterization.
        /// </summary>
        public const string SELECTED_CHARACTERIZATION_USER_SETTING_KEY = @"SelectedCharacterization";

        /// <summary>
        /// The key used in user settings to save the selected thermal management policy.
        /// </summary>
        public const string SELECTED_THERMAL_MANAGEMENT_POLICY_USER_SETTING_KEY = @"SelectedThermalManagementPolicy";

        /// <summary>
        /// The key used in user settings to save the selected simulation engine
        /// </summary>
        public const string SELECTED_ENGINE_USER_SETTING_KEY = @"SelectedEngine";        

        /// <summary>
        /// The key used in user settings to save whether user wants to show chart x axis grid lines
        /// </summary>
        public const string SHOW_X_AXIS_GRID_LINES_USER_SETTING_KEY = @"ShowXAxisGridLines";

        /// <summary>
        /// The key used in user settings to save whether user wants to show chart primary y axis grid lines
        /// </summary>
        public const string SHOW_PRIMARY_Y_AXIS_GRID_LINES_USER_SETTING_KEY = @"ShowPrimaryYAxisGridLines";

        /// <summary>
        /// The key used in user settings to save whether user wants to show chart secondary y axis grid lines
        /// </summary>
        public const string SHOW_SECONDARY_Y_AXIS_GRID_LINES_USER_SETTING_KEY = @"ShowSecondaryYAxisGridLines";

        /// <summary>
        /// The thermal simulation category.
        /// </summary>
        public const string THERMAL_SIMULATION_CATEGORY = @"Platform Thermal Simulation";
        
        /// <summary>
        /// The thermal analysis category.
        /// </summary>
        public const string THERMAL_ANALYSIS_CATEGORY = @"Thermal Analysis";
        
        /// <summary>
        /// The power delivery analysis category.
        /// </summary>
        public const string POWER_DELIVERY_ANALYSIS_CATEGORY = @"Power Delivery Analysis";
    }

}
