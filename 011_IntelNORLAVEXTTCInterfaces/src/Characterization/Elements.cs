using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.DocumentModel;
using Intel.NORLAVEX.TTC.Interfaces.Engine;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;
using Intel.NORLAVEX.TTC.Interfaces.Results;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.Framework;
using Intel.NORLAVEX.Framework.DocumentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Intel.NORLAVEX.TTC.Interfaces;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement.DPTF;
using System.Collections.ObjectModel;

namespace Intel.NORLAVEX.TTC.Interfaces.Characterization
{
    public interface ICharacterizationManager
    {
        ObservableCollection<ConfigFile> Characterizations { get; }
    }

    public interface IThermalCapacitanceMap
    {
        double Capacitance { get; set; }
        double Temperature { get; set; }
    }

    public interface ISource
    {
        string Name { get; set; }
    }

    public interface IThermalSource : ISource
    {
        /// <summary>
        /// This redeclares ISource.Name, so implementations may need explicit implementations if
        /// the two are to differ; through either interface it is normally the same value.
        /// </summary>
        string Name { get; set; }
        string ConstantPathLocation { get; set; }
        double DefaultThermalCapacitance { get; set; }

        double EnergyStored { get; set; }
        double PowerOut { get; set; }

        /// <summary>
        /// These are capacitance-versus-temperature pairs; GetThermalCapacitance presumably falls
        /// back to DefaultThermalCapacitance when no map applies.
        /// </summary>
        List<IThermalCapacitanceMap> GetThermalCapacitanceMaps();
        double GetThermalCapacitance(double temperature);

        IThermalSource Copy();
    }

    public interface IContributingSource
    {
        string SourceName { get; set; }
        /// <summary>
        /// A dependent source's power is the sum of each contributing source's power times its
        /// Coef. For example, 0.5 × 2 W + 0.25 × 4 W = 2 W in SumPower.
        /// </summary>
        double Coef { get; set; }
    }

    public interface IDependentSource : ISource
    {
        string Name { get; set; }
        double SumPower { get; set; }

        List<IContributingSource> GetContributingSources();
        IDependentSource Copy();
    }

    public interface IGroupSource : ISource
    {
        string Name { get; set; }
        IEnumerable<IThermalSource> ThermalSources { get; }

        IGroupSource Copy();
    }

    public interface ITemperaturePlotInformation
    {
        double PlatformWidth { get; set; }
        double PlatformHeight { get; set; }
        int FrontWidthCount { get; set; }
        int FrontHeightCount { get; set; }
        int BackHeightCount { get; set; }
        int BackWidthCount { get; set; }
    }

    public interface ITransientCharacterizationInformation
    {
        string Name { get; set; }
        string Description { get; set; }
        string Date { get; set; }
        ITemperaturePlotInformation GetTemperaturePlotInformation();
    }

    public interface ITemperaturePoint
    {
        string Name { get; set; }
        double? XValue { get; set; }
        double? YValue { get; set; }
        double? Temperature { get; set; }
        object Color { get; set; }

        ITemperaturePoint Copy();
    }

    public static class IPowerProfileUseCaseExt
    {
        /// <summary>
        /// Returns true for a use case named exactly "Custom" (case-sensitive) or for any
        /// duty-cycle use case, whatever its name.
        /// </summary>
        public static bool IsPredefined(this IPowerProfileUseCase ucase) { return ucase.Name == "Custom" || ucase.IsDutyCycle; }
    }

    public interface IUseCaseSource
    {
        string Name { get; set; }
        bool IsDutyCycle { get; set; }
        double? Value { get; set; }
        double? UpperLimit { get; set; }
        double? LowerLimit { get; set; }

        List<ISourceOption> GetOptions();
        /// <summary>
        /// The result depends on whether the source is edited inside a use case, so the same source
        /// may be editable in one context and fixed in another.
        /// </summary>
        PowerProfileSourceEditMode GetEditMode(bool isUseCaseSource);
    }

    public interface ISourceOption
    {
        string Name { get; set; }
        double Value { get; set; }
    }

    public interface IPowerProfileUseCase
    {
        string Name { get; set; }
        bool IsDutyCycle { get; set; }
        List<IUseCaseSource> GetUseCaseSources();
    }

    public interface IEffectedSource
    {
        string Source { get; set; }
        double MaxPower { get; set; }
    }

    public interface IInformationElement
    {
        string ElementName { get; set; }
        string ElementValue { get; set; }
    }

    public interface ITransientConstantNode
    {
        string Source { get; set; }
        NumericalModelType Type { get; set; }
        double CoefA { get; set; }
        double CoefB { get; set; }
        double CoefC { get; set; }
        double CoefD { get; set; }
        double CoefE { get; set; }
        double CoefF { get; set; }

        /// <summary>
        /// The indexer and Count expose the coefficients by position, so code can loop over the
        /// active coefficients without naming CoefA to CoefF.
        /// </summary>
        double this[int i] { get; set; }
        int Count { get; }
    }

    public interface ITransientConstantPath
    {
        string Location { get; set; }
        List<ITransientConstantNode> GetNodes();
        ITransientConstantNode GetNode(string source);
    }

    public interface ITransientConstants
    {
        TransientConstantsType Type { get; set; }
        string Name { get; set; }
        List<ITransientConstantPath> GetTransientConstantPathList();
    }

    public interface ITransientCharacterization
    {
        string Filename { get; set; }
        FileSource Source { get; set; }

        List<string> ThermalSourceNames { get; }
        List<string> GroupSourceNames { get; }
        List<string> ThermalSensorNames { get; }
        List<string> FrontSkinPointNames { get; }
        List<string> BackSkinPointNames { get; }

        string FrontLayoutImageName { get; }
        string BackLayoutImageName { get; }

        ITransientCharacterizationInformation GetInformation();
        Dictionary<string, string> GetInformationElements();
        /// <summary>
        /// The path is picked by trace kind, constants type and location name together; a location
        /// valid for one trace type need not exist for another.
        /// </summary>
        ITransientConstantPath GetConstantPath(TransientTraceType constantsName, TransientConstantsType type, string location);
        List<string> GetLocationNames(TransientTraceType locationType);
        List<IDependentSource> GetDependentSources();
        List<IPowerProfileUseCase> GetPowerProfileUseCases();
        List<IThermalSource> GetThermalSources();
        List<IGroupSource> GetGroupSources();
        List<ITemperaturePoint> GetFrontSkinPoints();
        List<ITemperaturePoint> GetBackSkinPoints();
        TransientTraceType? FindTraceType(string traceName);
        /// <summary>
        /// The flags widen what is checked: thermal-management use and use-case validation add
        /// their own requirements to the characterization.
        /// </summary>
        void Validate(string characterizationName, bool usingThermalManagement = false, bool validateUseCase = false);
        ISource GetSource(string name);
    }
}

namespace Intel.NORLAVEX.TTC.Interfaces.DocumentModel
{
    public static class ICharacterizationItemType
    {
        /// <summary>
        /// Registration runs in the static initializer on first access, and the type string is the
        /// key other code uses to recognize characterization documents.
        /// </summary>
        public static readonly ItemType ITEM_TYPE = ItemType.Register("document/characterization", "" , "/Common;component/Images/16x16/characterization-file.png");
    }

    public static class IPowerBossProjectType
    {
        /// <summary>
        /// This uses the same icon as the thermal project type; only the type string tells the two
        /// apart.
        /// </summary>
        public static readonly ItemType ITEM_TYPE = ItemType.Register("project/powerboss-project", "", "/Common;component/Images/16x16/device-phone.png");
    }

    public static class IPowerBossCharacterizationItemType
    {
        public static readonly ItemType ITEM_TYPE = ItemType.Register("document/powerbosscharacterization", "", "/Common;component/Images/16x16/characterization-file.png");
    }
}

namespace Intel.NORLAVEX.TTC.Interfaces.DocumentModel
{
    public interface ICharacterizationItem : IWorkspaceItem, INotifyPropertyChanged
    {
        ConfigFile CharacterizationFile { get; }
        void Reload();
    }

    public interface IPowerBossCharacterizationItem : IWorkspaceItem, INotifyPropertyChanged
    {
        ConfigFile CharacterizationFile { get; }

        string SelectedPlateFormName { get; set; }

        void Reload();
    }
}

namespace Intel.NORLAVEX.TTC.Interfaces.DocumentModel
{
    public static class IThermalProjectType
    {
        public static readonly ItemType ITEM_TYPE = ItemType.Register("project/thermal-project", "" ,"/Common;component/Images/16x16/device-phone.png");
    }

    public interface IThermalProject : IProject, IFolder
    {
        Intel.NORLAVEX.TTC.Interfaces.Characterization.ITransientCharacterization Platform { get; set; }
        ICharacterizationItem Characterization { get; }
    }

    public interface IThermalProjectSelector
    {
        IThermalProject CreateProject(bool EnableNew = true);
    }

    public class ThermalProjectWorkspaceContextParameters : IWorkspaceContextParameters
    {
        public bool IsCompatibaleWith(IWorkspaceItem Parent, IProject Project)
        {
            // The Project must be a thermal project, and the Parent must be either that project
            // type or a plain folder. Parent is dereferenced without a null check, so a null
            // Parent under a thermal project throws.
            return (Project as IThermalProject != null) && ((Parent as IThermalProject != null) || (Parent.ItemType == PredefinedTypes.FOLDER));
        }
    }
}

namespace Intel.NORLAVEX.TTC.Interfaces.DocumentModel
{
    public interface IPowerBossProject : IProject, IFolder
    {
        IPowerBossCharacterizationItem Characterization { get; }
    }

    public interface IPowerBossProjectSelector
    {
        IPowerBossProject CreateProject(bool EnableNew = true);
    }
}

namespace Intel.NORLAVEX.TTC.Interfaces.Engine
{
    /// <summary>
    /// Event handler that handles calculation progress.
    /// </summary>
    /// <param name="sender">The sender that called the delegate.</param>
    /// <param name="ca">The event args for the calculation progress.</param>
    public delegate void CalculationProgressHandler(object sender, ICalculationProgressEventArgs ca);

    /// <summary>
    /// Provides a common interface for all calculation engines.
    /// </summary>
    public interface ICalculationEngine
    {
        /// <summary>
        /// Both events carry ICalculationProgressEventArgs: one fires when the engine moves to
        /// another trace type, the other as simulated time advances.
        /// </summary>
        event CalculationProgressHandler TraceTypeChanged;
        event CalculationProgressHandler TimeChanged;

        /// <summary>
        /// Gets the name of the calculation engine.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Executes the calculation engine.
        /// </summary>
        Interfaces.Results.ICalculatedResults Calculate(ITransientCharacterization thermalCharacterization, ThermalManagement.IThermalPolicyManager thermalPolicyManager, ITemperatureDictionary initialTemps = null);

        /// <summary>
        /// Gets the target temperature of a series based on the relative power state provided.
        /// </summary>
        double CalculateSteadyStateTemperatureForTrace(ITransientCharacterization characterization, TransientTraceType traceType, string traceName, IPowerProfileRow row, Dictionary<string, double[]> outSourceTemps = null);

        /// <summary>
        /// Determines the steady state of all traces in a characterization at a specific time according to a power profile
        /// </summary>
        ITemperatureDictionary CalculateAllSteadyStateTraceTemps(ITransientCharacterization characterization, IPowerProfileRow row);

        /// <summary>
        /// Stops the calculation.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Unit step response of a thermal mechanical model.
        /// </summary>
        double CalculateStepResponse(ITransientCharacterization platform, TransientTraceType traceType, string traceName, IPowerProfileRow row, double time);
        /// <summary>
        /// This is the inverse of CalculateStepResponse: given a response value, it returns the
        /// matching time.
        /// </summary>
        double CalculateInvStepResponse(ITransientCharacterization platform, TransientTraceType traceType, string traceName, IPowerProfileRow row, double value);

    }

    public interface ICalculationProgressEventArgs
    {
        /// <summary>
        /// Gets the type of the trace that is being calculated.
        /// </summary>

        TransientTraceType TraceType { get; set; }
        /// <summary>
        /// Gets the progress in time completed within the calculation engine.
        /// </summary>
        double Step { get; set; }
    }

    public interface IThermalTraceValueTarget
    {
        void SetTraceValue(TransientTraceType traceType, double time, double temperature, string traceName = null);
    }
}

namespace Intel.NORLAVEX.TTC.Interfaces
{
    public interface ITemperatureDictionary
    {
        int GetArraySize();

        /// <summary>
        /// With makeNew true, a missing entry is created rather than reported as absent. Values are
        /// keyed by trace type, trace name and source name.
        /// </summary>
        double[] GetValues(TransientTraceType traceType, string traceName, string sourceName, bool makeNew = false);
        double GetFirstValue(TransientTraceType traceType, string traceName, string sourceName, bool makeNew = false);

        void SetValues(TransientTraceType traceType, string traceName, string sourceName, double[] values);
        void SetFirstValue(TransientTraceType traceType, string traceName, string sourceName, double value);
        void SetValuesForTrace(TransientTraceType traceType, string traceName, Dictionary<string, double[]> values);

        IEnumerable<TransientTraceType> GetTraceTypes();
        IEnumerable<string> GetTraceNames(TransientTraceType traceType);
        IEnumerable<string> GetSourceNames(TransientTraceType traceType, string traceName);
    }

    public interface IObjectFactory
    {
        object CreateObject(Type obj_interface);
    }

    public static class IObjectFactoryExt
    {
        public static T CreateObject<T>(this IObjectFactory factory)
        {
            // The cast throws InvalidCastException if the factory returns an object not
            // implementing T, and it throws NullReferenceException for a null result when T is a
            // value type.
            return (T) factory.CreateObject(typeof (T));
        }
    }
}

namespace Intel.NORLAVEX.TTC.Interfaces
{
    public interface IDependentSourceManager
    {
        void AddDependentSourcesToRow(PowerProfile.IPowerProfileRow row, ITransientCharacterization characterization);
    }
}

namespace Intel.NORLAVEX.TTC.Interfaces.Results
{
    public static class ICalculatedResultsExt
    {
        public static double GetSensorValue(this ICalculatedResults results, string sensor)
        {
            // "BackSkin" and "FrontSkin" are reserved names that report the hottest final value
            // across every point of that skin side, not one series. With no points of that side,
            // Max throws on the empty sequence.
            if (sensor == "BackSkin")
                return results.BackSkinPointNames.Select(name => results.GetTraceSeries(TransientTraceType.BackSkinPoints, name).Last().YValue).Max();
            if (sensor == "FrontSkin")
                return results.FrontSkinPointNames.Select(name => results.GetTraceSeries(TransientTraceType.FrontSkinPoints, name).Last().YValue).Max();

            // Other names are looked up as Thermal, then FrontSkin, then BackSkin, and the first
            // type that returns a series wins. A sensor name shared between types therefore always
            // resolves to the Thermal series.
            List<Common.Interfaces.IDataPoint> res = null;
            foreach (var type in new[] { TransientTraceType.ThermalSensors, TransientTraceType.FrontSkinPoints, TransientTraceType.BackSkinPoints })
            {
                res = results.GetTraceSeries(type, sensor);
                // This relies on GetTraceSeries returning null for an unknown name; an empty list
                // would stop the search and then fail in Last.
                if (res != null)
                    break;
            }

            if (res != null)
                return res.Last().YValue;

            // This is a sentinel, not a temperature. Callers comparing against limits must treat
            // -99999 as "sensor not found", since it will pass any upper-threshold check.
            return -99999; // something ridiculously low the user an see is not the actual value to be expected if they see it
        }
    }
}

namespace Intel.NORLAVEX.TTC.Interfaces.Results
{
    public interface ICalculatedResults : Engine.IThermalTraceValueTarget
    {
        /// <summary>
        /// Gets the name of the calculation report.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Gets the capped name of the calculation report do to the character limit of the display port. 
        /// </summary>
        string ShortName { get; }
        /// <summary>
        /// Gets or sets the file name this report will save too. 
        /// </summary>
        /// <remarks>
        /// This does NOT impact the usage of GetSeries, GetTimeSlice methods as they use index relationed data.
        /// </remarks>
        string FileName { get; set; }
 
        /// <summary>
        /// Gets or sets the file path for the file filename this report will save too. 
        /// </summary>
        string FolderPath { get; set; }
 
        /// <summary>
        /// Gets the full file path for the name of the file this report will save too. 
        /// </summary>
        string FullFilePath { get; }

        /// <summary>
        /// Gets the characterization data file used to completed these tests.
        /// </summary>
        Common.Models.ConfigFile CharacterizationFileUsed { get; set; }

        /// <summary>
        /// Gets the characterization data used to complete these tests.
        /// </summary>
        Characterization.ITransientCharacterization Characterization { get; set; }

        /// <summary>
        /// Gets the time and date of calculation completion.
        /// </summary>
        DateTime CompletedAt { get; set; }

        /// <summary>
        /// Gets if this report has been saved before.
        /// </summary>
        bool HasBeenSaved { get; }

        /// <summary>
        /// Gets the maximum time at for the report does not include time before start during smoothing.
        /// </summary>
        double MaxTime { get; set; }

        /// <summary>
        /// Gets the MultiIdentifer the report should have. Otherwise it will be a unique id. Used for the Testkit PrepareFiles file.
        /// </summary>
        int MultiIdentifier { get; set; }

        /// <summary>
        /// Gets the hottest thermal sensor at the end of calculation. This excludes the back skin and front skin points.
        /// </summary>
        string HottestThermalSensor { get; }

        /// <summary>
        /// Gets the hottest front skin point at the end of calculation.
        /// </summary>
        string HottestFrontSkinPoint { get; }

        /// <summary>
        /// Gets the hottest back skin point at the end of calculation.
        /// </summary>
        string HottestBackSkinPoint { get; }

        /// <summary>
        /// Gets the hottest thermal source at the end of calculation.
        /// </summary>
        string HottestThermalSource { get; }

        /// <summary>
        /// Gets the source with the highest delta T of the sensor with the highest delta T. 
        /// Used for diagnositic purposes for PowerProfile testing post calculation.
        /// </summary>
        string HighestSource { get; }

        /// <summary>
        /// Gets a list of all times stored in this calculation report.
        /// </summary>
        List<double> Times { get; }

        /// <summary>
        /// Gets a list of all series names of the typs Thermal.
        /// </summary>
        List<string> ThermalSensorsNames { get; }

        /// <summary>
        /// Gets a list of all series names of the type Front Skin.
        /// </summary>
        List<string> FrontSkinPointNames { get; }

        /// <summary>
        /// Gets a list of all series names of the type Back Skin.
        /// </summary>
        List<string> BackSkinPointNames { get; }

        /// <summary>
        /// Gets a list of all series names of the type Source.
        /// </summary>
        List<string> ThermalSourceNames { get; }
  
        List<string> SourceNames { get; }

        /// <summary>
        /// "new" hides the inherited SetTraceValue, so callers holding IThermalTraceValueTarget and
        /// callers holding ICalculatedResults may reach different implementations.
        /// </summary>
        new void SetTraceValue(TransientTraceType traceType, double time, double temperature, string traceName = null);

        void CheckForInvalidData();

        /// <summary>
        /// Gets a series of all data points for a series with the specified name.
        /// </summary>
        /// <param name="traceName">The name of a series previously added to the report.</param>
        List<Common.Interfaces.IDataPoint> GetTraceSeries(TransientTraceType traceType, string traceName = null);

        /// <summary>
        /// Gets all series by their name for all the points matching the specified data point type.
        /// </summary>
        Dictionary<string, List<Common.Interfaces.IDataPoint>> GetSeries(TransientTraceType traceType);

        /// <summary>
        /// Returns all data points at a specific time within the calculation report.
        /// </summary>
        /// <param name="traceType">The trace you are looking for the peices of.</param>
        /// <param name="time">The time to search.</param>
        Dictionary<string, Common.Interfaces.IDataPoint> GetTimeSlice(TransientTraceType traceType, double time);

        /// <summary>
        /// Returns a list of thermal events from the zone mitigation policy.
        /// </summary>
        List<IThermalEvent> GetThermalEvents();

        /// <summary>
        /// Adds a thermal event to the report.
        /// </summary>
        void AddThermalEvent(IThermalEvent thermalEvent);

        /// <summary>
        /// Gets the highest data in the given trace.
        /// </summary>
        string GetHighestSeriesName(TransientTraceType traceType);

        /// <summary>
        /// Gets the highest Y value of a trace.
        /// </summary>
        double GetMaximum(TransientTraceType traceType);

        /// <summary>
        /// Gets the lowest Y value of a trace.
        /// </summary>
        double GetMinimum(TransientTraceType traceType);

        /// <summary>
        /// Saves this report.
        /// </summary>
        void Save();

        /// <summary>
        /// Loads this report from a file.
        /// </summary>
        /// <param name="filePath">THe file path of the saved report to load into this object.</param>
        void Load(string filePath);

        ICalculatedResults Copy();
    }

    public interface IThermalEvent
    {
        double Time { get; set; }
        List<IThermalEventZone> Zones { get; set; }

        string ToCellFormat();
        IThermalEvent Copy();
    }

    public interface IThermalEventZone
    {
        string Name { get; set; }
        string FromState { get; set; }
        string ToState { get; set; }
        Dictionary<string, double> SensorValues { get; set; }

        string ToCellFormat();
        IThermalEventZone Copy();
    }
}

namespace Intel.NORLAVEX.TTC.Interfaces.PowerProfile
{
    public interface IPowerProfileRow
    {
        double Time{ get; set; }
        double AmbientTemperature{ get; set; }
        List<string> Sources { get; }
        void AddSourceValue(string source, double value);
        double? GetSourceValue(string source);
        IPowerProfileRow Copy();
        void SetSourceValue(string source, double value);
    }

    public interface IPowerProfile
    {
        List<string> Sources { get; }
        List<double> Times { get; }
        double MaxTime { get; }
        int RowsCount { get; }

        void AddRow(IPowerProfileRow row);
        IPowerProfileRow GetRow(int timeIndex);
        void Validate(Characterization.ITransientCharacterization characterization, string characterizationName, string powerProfileName);
    }

    public interface IPowerProfileSource : Common.Interfaces.IObservableObject, INotifyPropertyChanged, IDataErrorInfo
    {
        // XML variable storage
        string Name { get; set; }
        /// <summary>
        /// SelectedValue is the steady value; the high and low values apply instead when the
        /// segment is a duty cycle.
        /// </summary>
        double? SelectedValue { get; set; } // User selected value
        double? SelectedHighValue { get; set; } // Used for pulsing only when IsDutyCycle returns true
        double? SelectedLowValue { get; set; } // Used for pulsing only when IsDutyCycle returns true
        double? LowerLimit { get; set; }
        double? UpperLimit { get; set; }
        PowerProfileSourceEditMode EditMode { get; set; }
        List<Characterization.ISourceOption> UserOptions { get; set; }
        Characterization.ISourceOption SelectedUserOption { get; set; }
    }

    public interface IPowerProfileSegment : Common.Interfaces.IObservableObject, INotifyPropertyChanged, IDataErrorInfo
    {
        // XML variable storage
        bool IsDutyCycle { get; set; }
        int? Duration { get; set; }
        int? DutyCycleCount { get; set; }
        /// <summary>
        /// The high and low durations form one pulse period, which is repeated DutyCycleCount times
        /// in a duty-cycle segment.
        /// </summary>
        int? HighDuration { get; set; }
        int? LowDuration { get; set; }
        /// <summary>
        /// These keep the prior durations so that edits can be compared or undone.
        /// </summary>
        int? PreviousHighDuration { get; set; }
        int? PreviousLowDuration { get; set; }

        // XML related properties
        Characterization.IPowerProfileUseCase SelectedUseCase { get; set; }
        string SelectedUseCaseName { get; set; }
        double Ambient { get; set; }
        List<IPowerProfileSource> PowerProfileSources { get; set; }
        string Comment { get; set; }
    }
}

namespace Intel.NORLAVEX.TTC.Interfaces.PowerProfile
{
    public interface IPowerProfileDefinition
    {
        List<IPowerProfileSegment> PowerProfileSegments { get; }
        string SelectedCharacterizationName { get; set; }
        IEnumerable<string> SourceNames { get; }

        void ExportToCsv(string filePath, Intel.NORLAVEX.TTC.Interfaces.Characterization.ITransientCharacterization characterization);
        IPowerProfile Export();
        string ToXml();
        void Save(string filepath);
    }
}

namespace Intel.NORLAVEX.TTC.Interfaces.ThermalManagement
{
    public interface IThermalPolicyManager : Engine.IThermalTraceValueTarget
    {
        Interfaces.PowerProfile.IPowerProfile Profile { get; set; }
        IThermalManagementPolicy Policy { get; set; }
        Characterization.ITransientCharacterization Characterization { get; set; }

        /// <summary>
        /// Returns the power profile row at a specific time. It will determine the proper PowerProfile.
        /// </summary>
        PowerProfile.IPowerProfileRow GetPowerProfileRow(int timeIndex, Intel.NORLAVEX.TTC.Interfaces.Results.ICalculatedResults currentResults);
        void ResetTime();
        /// <summary>
        /// This is meant to be used with ResetTime, HasMoreData and NextTimeIndex as a forward-only
        /// time iterator. Calling ResetTime before a new pass restarts it.
        /// </summary>
        double PopInitialTime();
        bool HasMoreData();
        int NextTimeIndex();
    }

    /// <summary>
    /// This selects whether a zone trips when any of its sensors, or only when all of its sensors,
    /// cross their thresholds.
    /// </summary>
    public enum SensorLogic { Any, All }

    public interface ISensor
    {
        int SensorID{ get; set; }
        string SensorName{ get; set; }
        string SensorPath{ get; set; }
        string InputTemp{ get; set; }
        string HighTemp{ get; set; }
        string LowTemp{ get; set; }
        string UEventDevPath { get; set; }
    }

    public interface IZone
    {
        int ZoneID{ get; set; }
        string ZoneName{ get; set; }
        int SupportsUEvent{ get; set; }
        /// <summary>
        /// This is stored as an int, not the SensorLogic enum; presumably its values follow the
        /// enum order Any=0, All=1.
        /// </summary>
        int SensorLogic{ get; set; }
        double DebounceInterval{ get; set; }
        int CriticalShutdown { get; set; }
        ObservableCollection<IZoneState> ZoneStates{ get; }

        List<string> DevicesNames { get; }
        List<string> SensorsNames { get; }
    }

    [Serializable]
    [XmlType("SensorThreshold")]
    public class SensorThresholdPair
    {
        public string Sensor { get; set; }
        public double Threshold { get; set; }

        public SensorThresholdPair() { }

        public SensorThresholdPair(string sensor, double threshold)
        {
            Sensor = sensor;
            Threshold = threshold;
        }
    }
}

namespace Intel.NORLAVEX.TTC.Interfaces.ThermalManagement.DPTF
{
    public class PriorityDevicesPair
    {
        public uint Priority { get; set; }
        public List<string> Devices { get; set; }

        public PriorityDevicesPair()
        {
            // Devices starts as an empty list so that callers can add to it without a null check.
            Devices = new List<string>();
        }
    }
}

namespace Intel.NORLAVEX.TTC.Interfaces.ThermalManagement
{
    [Serializable]
    [XmlType("DeviceState")]
    public class DeviceStatePair
    {
        public string Device { get; set; }
        public string State { get; set; }

        public DeviceStatePair() { }

        public DeviceStatePair(string device, string state)
        {
            Device = device;
            State = state;
        }
    }
}

namespace Intel.NORLAVEX.TTC.Interfaces.ThermalManagement
{
    public interface IZoneState
    {
        string Name{ get; set; }
        double PollDelay{ get; set; }
        List<SensorThresholdPair> SensorsThresholds { get; set; }
        List<DeviceStatePair> DevicesStates { get; set; }
    }

    public interface IThermalAction
    {
        string PlatformThermalState{ get; set; }
        List<Intel.NORLAVEX.TTC.Interfaces.Characterization.IEffectedSource> GetEffectedSources();
    }

    public interface IThermalManagementPolicy
    {
        IEnumerable<string> Sources { get;}
        string ToXml();
        void Validate(Characterization.ITransientCharacterization characterization, string characterizationName, string policyName);
        void Validate();
    }

    public interface IAndroidThermalPolicy : IThermalManagementPolicy
    {
        List<IThrottleDevice> ThrottleDevices { get; }
        List<IZone> ZonesList { get;}
    }

    public interface IThrottleDevice
    {
        string CDeviceName{ get; set; }
        int CDeviceID{ get; set; }
        string CDeviceClassPath{ get; set; }
        string CDeviceThrottlePath{ get; set; }
        ObservableCollection<IThrottleState> ThrottleStates{ get; }
    }

    public interface IThrottleState
    {
        string ThrottleStateName{ get; set; }
        IThermalAction Action{ get; set; }
    }
}


namespace Intel.NORLAVEX.TTC.Interfaces.ThermalManagement.DPTF
{
    public interface IThermalRelationship
    {
        ISensorInformation Sensor { get; }
        IEnumerable<PriorityDevicesPair> DevicesByPriority { get; }
    }

    public interface IDevice
    {
        string Name { get; }
        uint NumberOfSteps { get; set; }
        IEnumerable<ISource> Sources { get; }
    }

    public interface ISensorInformation
    {
        string Name { get; set; }
        double Threshold { get; set; }
        double SamplePeriod { get; set; }
    }

    /// <summary>
    /// This is a separate type from Characterization.ISource; it only exposes a read-only name and
    /// power bounds.
    /// </summary>
    public interface ISource
    {
        string Name { get; }
        /// <summary>
        /// Power palcement of the device at it's most power hungry
        /// </summary>
        double MaxPower { get; }
        /// <summary>
        /// Power palcement of the device at it's least power hungry
        /// </summary>
        double MinPower { get; }
    }
    
    public interface IDPTFThermalPolicy : IThermalManagementPolicy
    {
        IEnumerable<IThermalRelationship> ThermalRelationships { get; }
        IEnumerable<IDevice> Devices { get; }
    }

    /// <summary>
    /// A policy manager that runs a DPTF policy; its Policy is the DPTF policy itself.
    /// </summary>
    public interface IDPTFThermalPolicyManager : IThermalPolicyManager
    {
        new IDPTFThermalPolicy Policy { get; set; }
    }
}
