/*
 * Reads the curve fitter's tab-separated results from the run folder into CurveFitResult objects
 * and, at finish, merges them into the platform's TransientCharacterization. LoadResults must run
 * first: it fills Results, which IsValid and ImportResults rely on, and it reports failures
 * through Diagnostics. For each result, ImportResults registers the source and classifies the
 * trace against the configured sensor and skin point lists. SetNode then stores the resistances
 * and the time constants in separate constant sets, keyed by trace type, trace and source.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Intel.NORLAVEX.TTC.CurveFitWizard.WizardControl.Models;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Models.Characterization;

namespace Intel.NORLAVEX.TTC.CurveFitWizard.CurveFitModel
{
    /// <summary>
    /// Last wizard step. It shows the fit results of the run folder, and on Finish it writes them
    /// into the platform characterization: the sources, sensors and skin points, and for each
    /// trace and source its thermal resistances and time constants.
    /// </summary>
    public class CompletedStepViewModel : WizardStepViewModelBase<CurveFitConfiguration>
    {
        /// <summary>
        /// The curve fitter's results in the run folder: a header row, then per source and trace
        /// "source, trace, R_1, Tau_1, ..., R_k, Tau_k, T0, rms error", tab-separated.
        /// </summary>
        public const string ResultsFileName = "fit_results.txt";

        private List<CurveFitResult> _results;
        private string _diagnostics;

        public CompletedStepViewModel(CurveFitConfiguration c)
            : base(c)
        {
            _results = new List<CurveFitResult>();
        }

        public override string DisplayName
        {
            get { return "Completed"; }
        }

        public List<CurveFitResult> Results
        {
            get { return _results; }
            private set { _results = value; NotifyPropertyChanged("Results"); }
        }

        public string Diagnostics
        {
            get { return _diagnostics; }
            set { if (_diagnostics != value) { _diagnostics = value; NotifyPropertyChanged("Diagnostics"); } }
        }

        /// <summary>
        /// Valid once results were read, each with a term count the characterization holds.
        /// </summary>
        public override bool IsValid()
        {
            return Results.Count > 0;
        }

        public void LoadResults()
        {
            try
            {
                // A missing file, an unparsable number or an unsupported term count all land in
                // the catch. It empties Results, so IsValid turns false.
                Results = ReadResults(Path.Combine(BusinessObject.ResultsDirectory.DirectoryName, ResultsFileName));
                // GetModelType is called here for its check alone. It throws for any term count
                // other than 1, 3 or 6, so a bad fit fails at load rather than at Finish.
                Results.ForEach(result => GetModelType(result.Resistances.Length));
                Diagnostics = string.Format("{0} heating curves were fitted. Click 'Finish' to add the results to the platform characterization.", Results.Count);
            }
            catch (Exception ex)
            {
                Results = new List<CurveFitResult>();
                Diagnostics = "The curve fit results could not be read: " + ex.Message;
            }
        }

        public override bool OnFinish()
        {
            // The import comes before the flag, so an exception from ImportResults leaves
            // CurveFitComplete unset.
            ImportResults();
            BusinessObject.CurveFitComplete = true;
            return true;
        }

        /// <summary>
        /// Adds the missing sources, sensors and skin points to the platform and replaces the
        /// constants of each fitted trace and source pair. A skin point named after the skin point
        /// pattern gets its X and Y from the name, any other new one 0, 0.
        /// </summary>
        public void ImportResults()
        {
            TransientCharacterization platform = BusinessObject.Platform;
            foreach (CurveFitResult result in Results)
            {
                // The source is added even when the trace below turns out to be skipped.
                if (!platform.ThermalSourceNames.Contains(result.Source))
                    platform.ThermalSources.Add(new ThermalSource { Name = result.Source });

                TransientTraceType traceType;
                // The first configured list that holds the trace decides its type, checked in this
                // order: sensors, then front skin points, then back skin points.
                if (BusinessObject.ThermalSensors.Contains(result.Trace))
                {
                    traceType = TransientTraceType.ThermalSensors;
                    if (!platform.ThermalSensors.Contains(result.Trace))
                        platform.ThermalSensors.Add(result.Trace);
                }
                else if (BusinessObject.FrontSkinPoints.Contains(result.Trace))
                {
                    traceType = TransientTraceType.FrontSkinPoints;
                    if (!platform.FrontSkinPointNames.Contains(result.Trace))
                        platform.FrontSkinPoints.Add(NewSkinPoint(result.Trace));
                }
                else if (BusinessObject.BackSkinPoints.Contains(result.Trace))
                {
                    traceType = TransientTraceType.BackSkinPoints;
                    if (!platform.BackSkinPointNames.Contains(result.Trace))
                        platform.BackSkinPoints.Add(NewSkinPoint(result.Trace));
                }
                else
                {
                    // A trace in none of the configured lists gets no constants.
                    continue;
                }

                NumericalModelType modelType = GetModelType(result.Resistances.Length);
                // Resistances and time constants go into two separate constant sets under the same
                // trace and source.
                SetNode(platform, traceType, TransientConstantsType.ThermalResistances, result, modelType, result.Resistances);
                SetNode(platform, traceType, TransientConstantsType.TimeConstants, result, modelType, result.TimeConstants);
            }
        }

        private TemperaturePoint NewSkinPoint(string name)
        {
            // X and Y come from the named regex groups, parsed with invariant culture so a '.'
            // decimal point reads the same under any locale.
            Match match = BusinessObject.SkinPointNameRegex.Match(name);
            return new TemperaturePoint
            {
                Name = name,
                XValue = match.Success ? double.Parse(match.Groups["X"].Value, CultureInfo.InvariantCulture) : 0,
                YValue = match.Success ? double.Parse(match.Groups["Y"].Value, CultureInfo.InvariantCulture) : 0
            };
        }

        private static NumericalModelType GetModelType(int terms)
        {
            switch (terms)
            {
                case 1:
                    return NumericalModelType.FirstOrder;
                case 3:
                    return NumericalModelType.ThirdOrder;
                case 6:
                    return NumericalModelType.SixthOrder;
            }
            throw new InvalidDataException(string.Format("The curve fit gave {0} terms per curve; a characterization takes 1, 3 or 6.", terms));
        }

        private static void SetNode(TransientCharacterization platform, TransientTraceType traceType, TransientConstantsType constantsType,
            CurveFitResult result, NumericalModelType modelType, double[] coefficients)
        {
            string name = TransientTraceTypeName.Get(traceType);
            // The constant set is found by trace-type name and constants type and created on first
            // use; the path for the trace is handled the same way.
            TransientConstants constants = platform.TransientConstantList.Find(c => c.Name == name && c.Type == constantsType);
            if (constants == null)
            {
                constants = new TransientConstants { Name = name, Type = constantsType, Paths = new List<TransientConstantPath>() };
                platform.TransientConstantList.Add(constants);
            }
            TransientConstantPath path = constants.Paths.Find(p => p.Location == result.Trace);
            if (path == null)
            {
                path = new TransientConstantPath { Location = result.Trace, Nodes = new List<TransientConstantNode>() };
                constants.Paths.Add(path);
            }
            // Any earlier node for this source is dropped first, so importing again replaces the
            // constants instead of adding a second node.
            path.Nodes.RemoveAll(n => n.Source == result.Source);
            var node = new TransientConstantNode { Source = result.Source, Type = modelType };
            // Coefficient i goes to node index i, in the order the fitter wrote them.
            for (int i = 0; i < coefficients.Length; i++)
                node[i] = coefficients[i];
            path.Nodes.Add(node);
        }

        private static List<CurveFitResult> ReadResults(string path)
        {
            // Skips the header row and blank lines; each remaining line becomes one result.
            return File.ReadAllLines(path).Skip(1).Where(line => line.Trim().Length > 0).Select(line =>
            {
                string[] cells = line.Split('\t');
                double[] values = cells.Skip(2).Select(cell => double.Parse(cell, CultureInfo.InvariantCulture)).ToArray();
                // The last two values are T0 and the rms error, and the rest are R, tau pairs.
                // With 8 values, terms is 3: R is values 0, 2 and 4, tau is values 1, 3 and 5, and
                // RmsError is values[7].
                int terms = (values.Length - 2) / 2;
                return new CurveFitResult
                {
                    Source = cells[0],
                    Trace = cells[1],
                    Resistances = Enumerable.Range(0, terms).Select(i => values[2 * i]).ToArray(),
                    TimeConstants = Enumerable.Range(0, terms).Select(i => values[2 * i + 1]).ToArray(),
                    RmsError = values[values.Length - 1]
                };
            }).ToList();
        }
    }
}
