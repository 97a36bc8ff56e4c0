/*
 * Reads a ptherm_model XML file into a Results object and keeps the parsed models and error
 * figures for lookup. ResultsReader.Read loads the document, and XmlToResults walks the root's
 * children, handing each to a reader that fills one shared Results: general columns, one ambient
 * model, skin models per hotspot, steady-state and total evaluations, and training-error maps. A
 * failure reported by any sub-reader makes the whole read return null, while a missing root
 * element throws. Read then records the source directory and the raw text, and Save later writes
 * that text to FullPath.
 */
using Intel.NORLAVEX.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;

namespace Intel.NORLAVEX.PowerBoss.Model {
    public class Results {
        public string InputDir; // Directory where XML resided
        public string XmlText; // XML that was read in

        // General

        public string TimeColumn;

        public string AmbColumn;
        public LinearModel AmbModel;

        /// <summary>
        /// Keyed by the skin element's name attribute; a later model with the same name replaces
        /// the earlier one.
        /// </summary>
        protected Dictionary<string, LinearModel> mSkinModels = new Dictionary<string, LinearModel>();

        // Eval Error

        private EvaluationMap mSteadyStateErrors = new EvaluationMap();
        /// <summary>
        /// The steady-state and total maps are separate, so the same name can hold an entry in
        /// both.
        /// </summary>
        private EvaluationMap mTotalErrors = new EvaluationMap();

        public Results() {
            SaveCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(
                Save,
                () => { return true; });
        }

        /// <summary>
        /// MemberwiseClone copies fields shallowly, so the clone shares the skin model dictionary
        /// and every error map with the original, and SetSkinModel on either object is seen by
        /// both. SaveCommand is rebuilt because the copied delegate would still call the original's
        /// Save and write the original's FullPath and XmlText.
        /// </summary>
        public Results Clone() {
            Results clone = (Results)MemberwiseClone();
            clone.SaveCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(
                clone.Save,
                () => { return true; });
            return clone;
        }

        public string[] Hotspots {
            get {
                return mSkinModels.Keys.ToArray();
            }
        }

        public bool HasAmbient() {
            return AmbModel != null;
        }

        public bool HasSkin() {
            return mSkinModels.Count > 0;
        }

        /// <summary>
        /// For an unknown hotspot, TryGetValue leaves the out value at its default, so this returns
        /// null instead of throwing.
        /// </summary>
        public LinearModel SkinModel(string hotspot) {
            LinearModel model;
            mSkinModels.TryGetValue(hotspot, out model);
            return model;
        }

        public LinearModel[] SkinModels {
            get {
                return mSkinModels.Values.ToArray();
            }
        }

        // For saving out to a file

        public string FullPath;

        protected FilterType mAmbFilter;

        public System.Windows.Input.ICommand SaveCommand;

        /// <summary>
        /// Writes nothing while FullPath is null. Otherwise it writes the XmlText captured at read
        /// time, not any model changes made since then.
        /// </summary>
        public void Save() {
            if (FullPath != null) {
                File.WriteAllText(FullPath, XmlText);
            }
        }

        public void SetSkinModel(string hotspot, LinearModel model) {
            mSkinModels[hotspot] = model;
        }

        /// <summary>
        /// True when either map has an entry; for example, one steady-state entry and no total
        /// entries gives 1 + 0 &gt; 0.
        /// </summary>
        public bool HasErrorReports() {
            return mSteadyStateErrors.Count + mTotalErrors.Count > 0;
        }

        public bool HasSteadyStateErrorReports() {
            return mSteadyStateErrors.Count > 0;
        }

        public bool HasTotalErrorReports() {
            return mTotalErrors.Count > 0;
        }

        /// <summary>
        /// A missing name yields a new default Evaluation that is not stored. Its StdDev is -1, so
        /// IsValid is false; callers test IsValid rather than null. TotalError works the same way,
        /// but TrainingErrors returns null for a missing name.
        /// </summary>
        public Evaluation SteadyStateError(string model) {
            Evaluation value;
            if (!mSteadyStateErrors.TryGetValue(model, out value)) {
                value = new Evaluation();
            }
            return value;
        }

        public void SetSteadyStateError(string model, Evaluation value) {
            mSteadyStateErrors[model] = value;
        }

        public Evaluation TotalError(string model) {
            Evaluation value;
            if (!mTotalErrors.TryGetValue(model, out value)) {
                value = new Evaluation();
            }
            return value;
        }

        public void SetTotalError(string model, Evaluation value) {
            mTotalErrors[model] = value;
        }

        // Training errors

        private Dictionary<string, EvaluationMap> mTrainingErrors = new Dictionary<string, EvaluationMap>();

        public bool HasTrainingErrors() {
            return mTrainingErrors.Count > 0;
        }

        public EvaluationMap TrainingErrors(string name) {
            EvaluationMap map = null;
            mTrainingErrors.TryGetValue(name, out map);
            return map;
        }

        public void SetTrainingErrors(string name, EvaluationMap set) {
            mTrainingErrors[name] = set;
        }

        /// <summary>
        /// Mean 0, StdDev -1 and Max -1 mark an evaluation with no data. IsValid looks only at
        /// StdDev, so a report that lacks a stddev child stays invalid even when its mean and max
        /// were read.
        /// </summary>
        public class Evaluation {
            public double Mean { set; get; }
            public double StdDev { set; get; }
            public double Max { set; get; }

            public Evaluation() {
                Mean = 0;
                StdDev = -1;
                Max = -1;
            }

            public bool IsValid() {
                return StdDev >= 0;
            }
        }

        public class EvaluationMap : Dictionary<string, Evaluation> {
        }
    }

    public static class ResultsReader {
        /// <summary>
        /// A load failure is printed and returned as null. The exception XmlToResults throws for a
        /// missing root is not caught here and reaches the caller.
        /// </summary>
        public static Results Read(string path) {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try {
                doc.Load(path);
            } catch (Exception) {
                Console.WriteLine("-E- Failed to read XML from {0}", path);
                return null;
            }

            Results results = XmlToResults(doc);
            if (results != null) {
                results.InputDir = Path.GetDirectoryName(path);

                // Clients may wish to remember the whole thing
                try {
                    // The file is read a second time as raw text. If that fails, the error is
                    // swallowed and the results are returned with XmlText still null.
                    results.XmlText = File.ReadAllText(path);
                } catch {
                }
            }

            return results;
        }

        private static Results XmlToResults(XmlDocument doc) {
            XmlNode root = null;
            foreach (XmlNode node in doc.ChildNodes) {
                if (node.Name == "ptherm_model") {
                    root = node;
                    break;
                }
            }

            if (root == null) {
                throw new Exception("Missing ptherm_model in XML");
            }

            Results results = new Results();
            // Children are handled in document order, and unknown names are skipped. Order matters
            // for ambient: its name comes from AmbColumn, which is set only once general has been
            // read, so an ambient element placed before general gets a null name.
            foreach (XmlNode node in root.ChildNodes) {
                if (node.Name == "general") {
                    if (!ReadGeneral(node, results)) {
                        return null;
                    }
                } else if (node.Name == "ambient") {
                    LinearModel model = ReadModel(node);
                    if (model == null) {
                        return null;
                    }

                    model.Name = results.AmbColumn;
                    results.AmbModel = model;
                } else if (node.Name == "skin") {
                    // A missing attribute makes the indexer return null, so this line, like every
                    // Attributes[...] lookup below, throws NullReferenceException.
                    string name = node.Attributes["name"].InnerText;
                    LinearModel model = ReadModel(node);
                    if (model == null) {
                        return null;
                    }

                    model.Name = name;
                    results.SetSkinModel(name, model);
                } else if (node.Name == "eval_error") {
                    if (!ReadEvalReport(node, results)) {
                        return null;
                    }
                } else if (node.Name == "error_report") {
                    if (!ReadErrorReport(node, results)) {
                        return null;
                    }
                }
            }

            return results;
        }

        private static bool ReadGeneral(XmlNode node, Results results) {
            foreach (XmlNode child in node.ChildNodes) {
                if (child.Name == "time_column") {
                    results.TimeColumn = child.Attributes["value"].InnerText;
                } else if (child.Name == "ambient_column") {
                    results.AmbColumn = child.Attributes["value"].InnerText;
                }
            }

            return true;
        }

        private static LinearModel ReadModel(XmlNode node) {
            LinearModel model = new LinearModel();

            // Only single_sensor and multi_sensor are accepted. Any other type prints an error
            // and, through the null return, discards the whole Results.
            string type = node.Attributes["type"].InnerText;
            if (type == "single_sensor") {
                model.SolutionMethod = SolutionMethod.SINGLE;
            } else if (type == "multi_sensor") {
                model.SolutionMethod = SolutionMethod.MULTIPLE;
            } else {
                Console.WriteLine("-E- Unrecognized model type: {0}", type);
                return null;
            }

            foreach (XmlNode child in node.ChildNodes) {
                if (child.Name == "ambient_ref") {
                    model.AmbientRef = child.Attributes["value"].InnerText.ToDouble();
                } else if (child.Name == "linear") {
                    foreach (XmlNode coeff in child) {
                        if (coeff.Name == "coeff") {
                            string name = coeff.Attributes["name"].InnerText;
                            double value = coeff.Attributes["value"].InnerText.ToDouble();
                            model.SetCoeff(name, value);
                        } else if (coeff.Name == "intercept") {
                            model.Intercept = coeff.Attributes["value"].InnerText.ToDouble();
                        }
                    }
                } else if (child.Name == "filter") {
                    if (!ReadFilter(child, model)) {
                        return null;
                    }
                }
            }

            return model;
        }

        private static bool ReadFilter(XmlNode node, LinearModel model) {
            string type = node.Attributes["type"].InnerText;
            // An unrecognized filter type leaves Filter as it was and its children are still read,
            // so ReadFilter returns true in every case.
            if (type == "rc") {
                model.Filter = FilterType.RECURSIVE;
            } else if (type == "ma") {
                model.Filter = FilterType.SMA;
            }

            foreach (XmlNode child in node.ChildNodes) {
                if (child.Name == "sampling_time") {
                    model.SamplingTime = child.Attributes["value"].InnerText.ToDouble();
                } else if (child.Name == "coeff") {
                    string name = child.Attributes["name"].InnerText;
                    double value = child.Attributes["value"].InnerText.ToDouble();
                    model.SetLPF(name, value);
                } else if (child.Name == "sma") {
                    string name = child.Attributes["name"].InnerText;
                    // Convert.ToInt32 throws FormatException on text such as 2.5, and nothing in
                    // the reader catches it.
                    int value = Convert.ToInt32(child.Attributes["value"].InnerText);
                    model.SetSMA(name, value);
                }
            }

            return true;
        }

        private static bool ReadEvalReport(XmlNode node, Results results) {
            string type = node.Attributes["type"].InnerText;
            string name = node.Attributes["name"].InnerText;

            // The values are read before the type is checked, so an unknown type still parses its
            // children and then fails the whole read.
            Results.Evaluation evaluation = new Results.Evaluation();

            foreach (XmlNode child in node.ChildNodes) {
                if (child.Name == "mean") {
                    evaluation.Mean = child.Attributes["value"].InnerText.ToDouble();
                } else if (child.Name == "max") {
                    evaluation.Max = child.Attributes["value"].InnerText.ToDouble();
                } else if (child.Name == "stddev") {
                    evaluation.StdDev = child.Attributes["value"].InnerText.ToDouble();
                }
            }

            if (type == "steady_state") {
                results.SetSteadyStateError(name, evaluation);
            } else if (type == "total") {
                results.SetTotalError(name, evaluation);
            } else {
                Console.WriteLine("-E- Unrecognized evaluation error type {0}", type);
                return false;
            }

            return true;
        }

        private static bool ReadErrorReport(XmlNode node, Results results) {
            // The report's name attribute becomes the training-error key, and a second report with
            // the same name replaces the first.
            string type = node.Attributes["name"].InnerText;

            Results.EvaluationMap set = new Results.EvaluationMap();

            // Each dataset needs mean, stddev and max attributes. A report with no dataset
            // children still stores an empty map, which is enough to make HasTrainingErrors true.
            foreach (XmlNode child in node.ChildNodes) {
                if (child.Name != "dataset") {
                    continue;
                }

                string name = child.Attributes["name"].InnerText;

                Results.Evaluation evaluation = new Results.Evaluation();
                evaluation.Mean = child.Attributes["mean"].InnerText.ToDouble();
                evaluation.StdDev = child.Attributes["stddev"].InnerText.ToDouble();
                evaluation.Max = child.Attributes["max"].InnerText.ToDouble();

                set[name] = evaluation;
            }

            results.SetTrainingErrors(type, set);

            return true;
        }
    }
}
