/*
 * Runs a time-stepped thermal simulation. Calculate sets up shared state through Initialize and
 * may prime source temperatures. It then asks the thermal policy manager for one power-profile row
 * at a time and has the subclass's DoPathCalculations compute a temperature for each location of
 * each location type. Each value, together with per-source power, total power and ambient, is sent
 * to both the results and the policy. The base class also offers a steady-state sum of power times
 * thermal resistance and an exponential RC step response, which a Newton–Raphson search inverts to
 * find when a trace reaches a given temperature. LocationTypes, CancelPending and the current
 * characterization, policy and results are instance state shared by these calls, so Calculate must
 * set them before anything reads them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Interfaces;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.Engine;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;
using Intel.NORLAVEX.TTC.Interfaces.Results;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
using Intel.NORLAVEX.TTC.Models;
using Intel.NORLAVEX.TTC.Models.Results;
using MathNet.Numerics.RootFinding;
using TemperatureDictionary = Intel.NORLAVEX.TTC.Models.TemperatureDictionary;

namespace Intel.NORLAVEX.TTC.Engines
{
    /// <summary>
    /// Abstract base class for all calculation engines to simplify and promote easier addition of engines.
    /// </summary>
    public abstract class BaseCalculationEngine : ICalculationEngine
    {
        #region Constants

        // If a trace hasn't reached its target by this number of seconds, 
        // the return value from the IThermalPolicy is forced to this value, 
        // which is 27 hours, 46 minutes and 39 seconds. 
        public const int MAX_TIME_TO_THRESHOLD = 99999;

        /// <summary>
        /// Label for Trace of Total Power used by results page
        /// </summary>
        public const string TRACE_LABEL_TOTAL_POWER = "Total power";

        #endregion

        #region Events

        /// <summary>
        /// Raised once per location type in each row, before the locations of that type are
        /// computed.
        /// </summary>
        public event CalculationProgressHandler TraceTypeChanged;
        /// <summary>
        /// Raised once per power-profile row with that row's time, before TimeStepInitialize.
        /// </summary>
        public event CalculationProgressHandler TimeChanged;

        #endregion

        #region Overrides

        public override string ToString()
        {
            return GetDisplayName();
        }

        #endregion

        #region Properties

        public string Name
        {
            // Name follows the subclass's GetDisplayName through ToString, so overriding ToString
            // changes it too.
            get { return ToString(); }
        }

        #endregion

        #region Virtual Methods

        /// <summary>
        /// Reports if this engine subclass supports priming source temperatures.
        /// Default implementation always returns false.
        /// </summary>
        public virtual bool CanPrimeSourceTemperatures()
        {
            return false;
        }

        /// <summary>
        /// Calculate calls this only when CanPrimeSourceTemperatures returns true, so an engine
        /// that overrides one should override both.
        /// </summary>
        public virtual void PrimeSourceTemperature(TransientTraceType traceType, string traceName, string sourceName, double[] temperatures)
        {
            throw new InvalidOperationException("Cannot prime source temperatures in this calculation engine");
        }

        /// <summary>
        /// Calculate steady state temperature rise for given location
        /// </summary>
        public virtual ITemperatureDictionary CalculateAllSteadyStateTraceTemps(ITransientCharacterization characterization, IPowerProfileRow row)
        {
            var rv = new TemperatureDictionary(6);
            // This overwrites the shared LocationTypes list as a side effect; it is the same list
            // that Calculate iterates.
            LocationTypes = GetLocationTypes();
            LocationTypes.Apply(locationType =>
            {
                var locationNames = characterization.GetLocationNames(locationType);
                locationNames.Apply(locationName =>
                {
                    // A fresh dictionary per location collects one six-slot array per source and
                    // is then stored; the summed temperature returned by the call is not used
                    // here.
                    var outTemps = new Dictionary<string, double[]>();
                    CalculateSteadyStateTemperatureForTrace(characterization, locationType, locationName, row, outTemps);
                    rv.SetValuesForTrace(locationType, locationName, outTemps);
                });
            });
            return rv;
        }

        /// <summary>
        /// The default implementation works for all engines that don't override the ide of DoPathCalculations to know about 
        /// a full temperature data set rather than a single temperature source value of interest.
        /// </summary>
        /// <param name="characterization"></param>
        /// <param name="traceType"></param>
        /// <param name="traceName"></param>
        /// <param name="row"></param>
        /// <param name="outSourceTemps">Out parameter: optional dictionary of the temperatures generated for each source if sources have multiple components (e.g. multiple rc's) </param>
        /// <returns></returns>
        public virtual double CalculateSteadyStateTemperatureForTrace(ITransientCharacterization characterization, TransientTraceType traceType, string traceName, IPowerProfileRow row, Dictionary<string, double[]> outSourceTemps = null)
        {
            // Steady state has no time dependence, so only resistances are read, and each term's
            // rise is the power times its coefficient.
            var thermalResistances = characterization.GetConstantPath(traceType, TransientConstantsType.ThermalResistances, traceName);
            double temperatureRise = 0;
            row.Sources.Apply(source =>
            {
                // A source with no value in the row counts as zero power here, whereas
                // GetSourceValue throws in that case.
                double power = row.GetSourceValue(source) ?? 0;
                var thermalResistance = GetNode(thermalResistances, source, traceType, TransientConstantsType.ThermalResistances);
                double deltaTemp = 0;

                // Model types other than these three add no rise and write no array entry.
                // Example: power 5 with CoefA 2 gives a rise of 10, stored in slot 0 of a six-slot
                // array.
                if (thermalResistance.Type == NumericalModelType.FirstOrder)
                {
                    deltaTemp += power * thermalResistance.CoefA;

                    if (outSourceTemps != null)
                    {
                        outSourceTemps[source] = GenerateTemperatureArray(deltaTemp);
                    }
                }
                else if (thermalResistance.Type == NumericalModelType.ThirdOrder)
                {
                    // The terms are kept separate so the per-source array records each component.
                    // Example: power 2 with coefficients 1, 0.5 and 0.25 gives 2, 1 and 0.5, a
                    // total of 3.5.
                    var tempA = power * thermalResistance.CoefA;
                    var tempB = power * thermalResistance.CoefB;
                    var tempC = power * thermalResistance.CoefC;
                    deltaTemp += tempA + tempB + tempC;

                    if (outSourceTemps != null)
                    {
                        outSourceTemps[source] = GenerateTemperatureArray(tempA, tempB, tempC);
                    }
                }
                else if (thermalResistance.Type == NumericalModelType.SixthOrder)
                {
                    var tempA = power * thermalResistance.CoefA;
                    var tempB = power * thermalResistance.CoefB;
                    var tempC = power * thermalResistance.CoefC;
                    var tempD = power * thermalResistance.CoefD;
                    var tempE = power * thermalResistance.CoefE;
                    var tempF = power * thermalResistance.CoefF;
                    deltaTemp += tempA + tempB + tempC + tempD + tempE + tempF;


                    if (outSourceTemps != null)
                    {
                        outSourceTemps[source] = GenerateTemperatureArray(tempA, tempB, tempC, tempD, tempE, tempF);
                    }
                }

                temperatureRise += deltaTemp;
            });

            // The result is an absolute temperature: the summed rises of all sources plus the
            // row's ambient. With no sources it is just the ambient.
            return temperatureRise + row.AmbientTemperature;
        }

        #endregion

        #region Interface ICalculationEngine

        /// <summary>
        /// Make sure to Dispose this object at some point
        /// </summary>
        public ICalculatedResults Calculate(ITransientCharacterization transientCharacterization, IThermalPolicyManager thermalPolicyManager, ITemperatureDictionary initialTemps = null)
        {
            // Initialize, the helpers and the subclass read these during the run, so they must be
            // set before Initialize is called.
            TransientCharacterization = transientCharacterization;
            ThermalManagementPolicy = thermalPolicyManager;
            CalculatedResults = new CalculatedResults();

            // The returned first time serves as the previous time, so the first loop step's
            // deltaTime is measured from it.
            var preTime = Initialize();
            // Priming runs after Initialize and before the first step. It is skipped without error
            // when the engine cannot prime.
            if (initialTemps != null && CanPrimeSourceTemperatures())
            {
                foreach (var traceType in initialTemps.GetTraceTypes())
                {
                    foreach (var traceName in initialTemps.GetTraceNames(traceType))
                    {
                        foreach (var sourceName in initialTemps.GetSourceNames(traceType, traceName))
                        {
                            PrimeSourceTemperature(traceType, traceName, sourceName, initialTemps.GetValues(traceType, traceName, sourceName, false));
                        }
                    }
                }
            }

            // Each trace value in the loop goes to both the results and the policy. Either cast
            // throws if that object does not implement IThermalTraceValueTarget.
            var traceTargets = new TraceValueDistributor();
            traceTargets.AddTarget((IThermalTraceValueTarget)CalculatedResults);
            traceTargets.AddTarget((IThermalTraceValueTarget)ThermalManagementPolicy);

            while (ThermalManagementPolicy.HasMoreData())
            {
                var timeIndex = ThermalManagementPolicy.NextTimeIndex();
                // Cancel is checked here once per row and again per location type. A cancelled run
                // returns null rather than partial results.
                if (CancelPending) { break; }
                var row = ThermalManagementPolicy.GetPowerProfileRow(timeIndex, CalculatedResults);

                // Dependent sources are added before the step, so both the subclass and the power
                // traces below include them.
                _DependentSourceManager.AddDependentSourcesToRow(row,transientCharacterization);                
                OnTimeChanged(row.Time);
                // This is the gap since the previous row. Example: rows at 0, 0.5 and 2 give steps
                // of 0.5 and then 1.5.
                var deltaTime = row.Time - preTime;
                TimeStepInitialize(deltaTime, row);

                // Run selected engine for each type (Junction, Board and Skin)
                LocationTypes.Apply(locationType =>
                {
                    if (CancelPending) { return ApplyAction.Break; }
                    OnTraceTypeChanged(locationType);

                    var locationNames = transientCharacterization.GetLocationNames(locationType);
                    locationNames.Apply(locationName =>
                    {
                        var value = DoPathCalculations(locationType, locationName, row, deltaTime);
                        if (value.HasValue)
                        {
                            // value might be null and why we SetValue on traceTargets to ignore that shape from the results
                            traceTargets.SetTraceValue(locationType, row.Time, value.Value, locationName);
                        }
                    });

                    return ApplyAction.Continue;
                });

                // Power for each of the Sources(Thermal Characterization)
                var totalPower = 0.0;
                row.Sources.Apply(source =>
                {
                    // This throws when the row has no value for a listed source, unlike the
                    // steady-state path, which treats a missing value as zero.
                    var sourceValue = GetSourceValue(row, source);
                    totalPower += sourceValue;
                    traceTargets.SetTraceValue(TransientTraceType.Sources, row.Time, sourceValue, source);
                });

                // Total power gets its own Sources series. Example: sources of 3 and 4.5 add a
                // point of 7.5.
                traceTargets.SetTraceValue(TransientTraceType.Sources, row.Time, totalPower, TRACE_LABEL_TOTAL_POWER);
                traceTargets.SetTraceValue(TransientTraceType.Ambient, row.Time, row.AmbientTemperature, null);
                // The previous time advances only after the whole row is written, so deltaTime is
                // always the gap between consecutive rows.
                preTime = row.Time;
            }

            if (CancelPending) { return null; }

            // The completion time, in local time, is set only when the run finishes without being
            // cancelled.
            CalculatedResults.CompletedAt = DateTime.Now;

            return CalculatedResults;
        }

        public void Cancel()
        {
            // This only sets a flag. A running Calculate sees it at its next check, so any
            // location type already in progress finishes all its locations first.
            CancelPending = true;
        }

        /// <summary>
        /// Returns the temperature and its time derivative together, so the root finder gets both
        /// from one pass. For each source, the terms R_i*(1-exp(-t/tau_i)) are summed, and the
        /// ambient is added at the end.
        /// </summary>
        private static Tuple<double, double> CalcStepResponseAndDeriv(ITransientCharacterization platform, TransientTraceType traceType, string traceName, IPowerProfileRow row, double time)
        {
            var thermalCapacities = platform.GetConstantPath(traceType, TransientConstantsType.TimeConstants, traceName);
            var thermalResistances = platform.GetConstantPath(traceType, TransientConstantsType.ThermalResistances, traceName);
            var temp = 0.0;
            var dtemp = 0.0;

            foreach (var source in row.Sources)
            {
                // Missing power counts as zero. Zero-power sources are skipped before their nodes
                // are looked up, so they need not exist in the characterization.
                var power = row.GetSourceValue(source) ?? 0.0;
                if (power != 0.0)
                {
                    var resistanceNode = GetNode(thermalResistances, source, traceType, TransientConstantsType.ThermalResistances);
                    var capacityNode = GetNode(thermalCapacities, source, traceType, TransientConstantsType.TimeConstants);
                    // A term whose time constant is 0 (an unused term of an imported circuit) adds nothing.
                    for (var i = 0; i < capacityNode.Count; i++)
                    {
                        if (capacityNode[i] == 0.0)
                            continue;
                        // Each entry is the time constant of its RC term, and resistance and
                        // time-constant nodes must have the same count. With power
                        // 10, R 0.5, tau 20 and t 20: e is about 0.368, the rise is 10*0.5*0.632 =
                        // 3.16 and the slope is 10*0.5*0.368/20 = 0.092 per second.
                        var e = Math.Exp(-time / capacityNode[i]);
                        temp += power * resistanceNode[i] * (1 - e);
                        dtemp += power * resistanceNode[i] * e / capacityNode[i];
                    }
                }
            }

            return Tuple.Create(temp + row.AmbientTemperature, dtemp);
        }

        /// <summary>
        /// Temperature at a time after power is applied. At time 0 every term is zero, so the
        /// result is the ambient.
        /// </summary>
        public double CalculateStepResponse(ITransientCharacterization platform, TransientTraceType traceType, string traceName, IPowerProfileRow row, double time)
        {
            return CalcStepResponseAndDeriv(platform, traceType, traceName, row, time).Item1;
        }

        /// <summary>
        /// Adapts the step response for the root finder. f is the response minus the target, so its
        /// zero is the crossing time, and df is the slope. The last trial time's result is cached,
        /// so f and df at the same time compute it only once.
        /// </summary>
        private class StepResponceCache
        {
            public ITransientCharacterization Platform { get; set; }
            public TransientTraceType TraceType { get; set; }
            public string TraceName { get; set; }
            public IPowerProfileRow Power { get; set; }
            public double Value { get; set; }

            public double f(double time)
            {
                if (time != _Time)
                {
                    _Tuple = BaseCalculationEngine.CalcStepResponseAndDeriv(Platform, TraceType, TraceName, Power, time);
                    _Time = time;
                }
                return _Tuple.Item1 - Value;
            }

            public double df(double time)
            {
                if (time != _Time)
                {
                    _Tuple = BaseCalculationEngine.CalcStepResponseAndDeriv(Platform, TraceType, TraceName, Power, time);
                    _Time = time;
                }
                return _Tuple.Item2;
            }

            private Tuple<double, double> _Tuple = new Tuple<double, double>(0, 0);
            /// <summary>
            /// Negative infinity equals no finite trial time, so the first call always computes.
            /// </summary>
            private double _Time = double.NegativeInfinity;

        }

        /// <summary>
        /// Finds the time at which the step response for this row reaches the given value.
        /// </summary>
        public double CalculateInvStepResponse(ITransientCharacterization platform, TransientTraceType traceType, string traceName, IPowerProfileRow row, double value)
        {
            var cache = new StepResponceCache
            {
                Platform = platform,
                TraceType = traceType,
                TraceName = traceName,
                Power = row,
                Value = value,
            };

            double ret = 0.0;
            // The search runs from 0 to 1e6 with accuracy 0.01, at most 100 iterations and 20
            // subdivisions, in the parameter order of MathNet's RobustNewtonRaphson.TryFindRoot.
            double maxTime = 1e6;
            // A failed search, such as a target no time in this range reaches, yields 0, the same
            // value as a crossing at time 0.
            if (!RobustNewtonRaphson.TryFindRoot(t => cache.f(t), t => cache.df(t), 0.0, maxTime, 0.01, 100, 20, out ret)) ret = 0.0;
            return ret;
        }

        #endregion

        #region Abstract Methods

        protected abstract string GetDisplayName();

        /// <summary>
        /// The main workhorse method for calculating thermal models. This is where thermal calculations are done for a single 3-trace object.
        /// </summary>
        /// <param name="traceType"></param>
        /// <param name="traceName"></param>
        /// <param name="row"></param>
        /// <param name="deltaTime"></param>
        /// <returns></returns>
        protected abstract double? DoPathCalculations(TransientTraceType traceType, string traceName, IPowerProfileRow row, double deltaTime);

        #endregion

        #region Protected Members

        protected ITransientCharacterization TransientCharacterization { get; set; }

        protected IThermalPolicyManager ThermalManagementPolicy { get; set; }

        protected ICalculatedResults CalculatedResults { get; set; }

        /// <summary>
        /// Set from GetLocationTypes by Initialize and by the steady-state method; Calculate
        /// iterates it.
        /// </summary>
        protected List<TransientTraceType> LocationTypes { get; set; }

        /// <summary>
        /// Cleared by Initialize at the start of each run and set by Cancel.
        /// </summary>
        protected bool CancelPending { get; set; }

        /// <summary>
        /// Initialize the engine for calculations
        /// </summary>
        protected virtual double Initialize()
        {
            // Cleared here so that an earlier cancel does not stop a new run.
            CancelPending = false;

            // Start at the beginning of data
            ThermalManagementPolicy.ResetTime();
            double firstTime = ThermalManagementPolicy.PopInitialTime();

            // Check to make sure that there is more than one data row
            // Or Hitting this if-test might indicate that the IThermalPolicyManager
            // implementation is incorrectly initializing its  dataset/list.
            if (!ThermalManagementPolicy.HasMoreData())
            {
                // Fails when the policy has no data left after the initial time, so a run always
                // has at least one loop step.
                throw new Exception("Must have more than one row of Power Profile data.");
            }

            // Set internal reference with Location Types
            LocationTypes = GetLocationTypes();

            // Get the first row in the dataset
            var row = ThermalManagementPolicy.GetPowerProfileRow(0, CalculatedResults);

            // Set initial temperature values for skin and junction nodes
            LocationTypes.Apply(locationType =>
            {
                var locationNames = TransientCharacterization.GetLocationNames(locationType);
                // Each location starts at the first row's ambient unless a subclass overrides
                // SetInitialTemperature.
                locationNames.Apply(locationName => SetInitialTemperature(locationType, firstTime, row, locationName));
            });

            // The first row gets the same power traces as the loop writes, dependent sources and
            // total included, so every power series has one point per time.
            _DependentSourceManager.AddDependentSourcesToRow(row, TransientCharacterization);
            row.Sources.Apply(source => CalculatedResults.SetTraceValue(TransientTraceType.Sources, row.Time, GetSourceValue(row, source), source));
            CalculatedResults.SetTraceValue(TransientTraceType.Sources, row.Time, row.Sources.Sum(source => GetSourceValue(row, source)), TRACE_LABEL_TOTAL_POWER);
            CalculatedResults.SetTraceValue(TransientTraceType.Ambient, row.Time, row.AmbientTemperature, null);
            
            return firstTime;
        }

        protected virtual void SetInitialTemperature(TransientTraceType locationType, double firstTime, IPowerProfileRow row, string locationName)
        {
            // By default a location starts at ambient, which matches a zero step response at time
            // 0.
            CalculatedResults.SetTraceValue(locationType, firstTime, row.AmbientTemperature, locationName);
        }

        /// <summary>
        /// Hook called once per row, before any DoPathCalculations for that row; the base version
        /// does nothing.
        /// </summary>
        protected virtual void TimeStepInitialize(double deltaTime, IPowerProfileRow row)
        {
        }

        /// <summary>
        /// Helper method to solve the exponential RC equation for transient temperature calc when exp term = 1
        /// </summary>
        protected double GetCoef(ITransientConstantNode node, double time)
        {
            // Only a first-order node yields a value, namely CoefA. Every other type gives 0, and
            // the time argument is not used.
            return node.Type != NumericalModelType.FirstOrder ? 0 : node.CoefA;
        }

        protected static ITransientConstantNode GetNode(ITransientConstantPath path, string source, TransientTraceType locationType, TransientConstantsType constantsType)
        {
            // Throws an error naming the source, location and constant type instead of returning
            // null, so callers can use the node directly.
            var node = path.GetNode(source);
            if (node == null)
            {
                throw new Exception(string.Format("Unable to find characterization node for source: '{0}' at location '{1}' in '{2}/{3}'.\nPlease check your characterization file.", source, path.Location, locationType, constantsType));
            }
            
            return node;
        }

        protected double GetSourceValue(IPowerProfileRow row, string source, TransientTraceType? locationType = null, TransientConstantsType? constantsType = null)
        {
            var sourceValue = row.GetSourceValue(source);
            if (sourceValue == null)
            {
                throw new Exception(string.Format("Power profile doesn't contain value for node source name: '{0}' in '{1}/{2}'.\nPlease check your characterization file.", source, locationType, constantsType));
            }
            return (double)sourceValue;
        }

        protected IThermalSource GetThermalSource(string sourceName)
        {
            // Takes the first match by exact name, so any later duplicates are never seen.
            var sourceNode = TransientCharacterization.GetThermalSources().FirstOrDefault(item => item.Name == sourceName);
            if (sourceNode == null)
            {
                throw new Exception(string.Format("Characterization doesn't contain Thermal Source with name: '{0}'.\nPlease check your characterization and power profile files.", sourceName));
            }
            return sourceNode;
        }

        protected virtual List<TransientTraceType> GetLocationTypes()
        {
            // Keeps every enum value except the four that are not physical locations. The order of
            // this list sets the order of computation and of TraceTypeChanged events, and a
            // subclass may override it.
            var locationTypes = EnumExtensions.EnumToList<TransientTraceType>();
            locationTypes.Remove(TransientTraceType.Ambient);
            locationTypes.Remove(TransientTraceType.Sources);
            locationTypes.Remove(TransientTraceType.Total);
            locationTypes.Remove(TransientTraceType.Processing);
            return locationTypes;
        }

        private void OnTimeChanged(double time)
        {
            if (TimeChanged != null)
            {
                TimeChanged(this, new CalculationProgressEventArgs(time));
            }
        }

        private void OnTraceTypeChanged(TransientTraceType traceType)
        {
            if (TraceTypeChanged != null)
            {
                TraceTypeChanged(this, new CalculationProgressEventArgs(traceType));
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// One manager serves each engine instance and is reused across rows and runs.
        /// </summary>
        private DependentSourceManager  _DependentSourceManager = new DependentSourceManager();
        
        private double[] GenerateTemperatureArray(params double[] temps)
        {
            // The array always has six slots. Inputs beyond six are dropped and missing ones stay
            // 0; for example, three terms give a, b, c, 0, 0, 0.
            double[] outTemps = new double[6];
            for(int i=0; i<outTemps.Count() && i<temps.Count(); i++)
            {
                outTemps[i] = temps[i];
            }
            return outTemps;
        }

        #endregion
    }
}
