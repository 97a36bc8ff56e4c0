// Stand-in for ptherm_engine.exe (see Program.cs): fitting the estimators and writing results.xml.
// The model forms are the ones 006 DataUtils.Evaluate computes and ResultsView describes:
//   single_sensor skin: T = a*(T(sensor) - dTamb) + b + dTamb, with dTamb = T(ambient) - amb_ref;
//   multi_sensor:       T = c1*T(sensor1) + c2*T(sensor2) + ...
// An ambient estimator always takes the multi-sensor form (ResultsView lays it out so); 'single_sensor' there
// picks the one best sensor.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Factorization;

namespace PThermEngine
{
    public class ModelSpec
    {
        public string Name;
        public bool IsSkin;
        public int Target;
        public List<int> Sensors;
        public bool Single;         // the best one sensor of the set
        public bool UsesAmbient;    // the single-sensor skin form, relative to the ambient column
        public string Filter;       // none | ma | rc
        public double? Period;
    }

    /// <summary>One trace as a model sees it: resampled to the sampling period when the model is filtered.</summary>
    public class Series
    {
        public string Name;
        public double[] Target;
        public double[] DAmb;
        public Dictionary<int, double[]> Sensors;
        public int SteadyStart;
    }

    public class FittedModel
    {
        public ModelSpec Spec;
        public List<Series> Series;
        public int[] Sensors;
        public double[] Params;     // EMA coefficient (rc) or window in samples (ma) per sensor
        public double[] Coeffs;
        public double Intercept;
        public double Period;
        public List<double> SteadyErrors, TotalErrors;
    }

    public class Estimation
    {
        private static readonly double[] RcGrid = new[] { 1.0 }.Concat(
            new[] { 0.5, 1, 1.5, 2, 3, 4, 6, 8, 12, 16, 24, 32, 48, 64, 96, 128, 192, 256 }.Select(r => 1 - Math.Exp(-1 / r))).ToArray();
        private static readonly double[] MaGrid = { 1, 2, 3, 4, 6, 8, 12, 16, 24, 32, 48, 64, 96, 128 };

        private readonly EngineConfig mCfg;
        private readonly List<ModelSpec> mSpecs = new List<ModelSpec>();
        private readonly List<FittedModel> mModels = new List<FittedModel>();
        private List<Trace> mTraces;
        private string[] mHeader;
        private int mTimeCol, mAmbCol;
        private double mAmbRef, mPercentSS;
        private bool mDynamic;

        public Estimation(EngineConfig cfg)
        {
            mCfg = cfg;
        }

        public void Load()
        {
            mTimeCol = mCfg.Columns("time_col").DefaultIfEmpty(-1).First();
            if (mTimeCol < 0) throw new Exception("The time column is not set");
            mAmbCol = mCfg.Columns("amb_col").DefaultIfEmpty(-1).First();
            mAmbRef = mCfg.Number("amb_ref") ?? 0;
            mPercentSS = mCfg.Number("trace_percent_ss") ?? 100;
            mDynamic = mCfg.Flag("dynamic_estimation");

            string skinType = mCfg.Text("skin_est_type");
            if (skinType != "none")
            {
                bool single = CheckType(skinType);
                var hotspots = mCfg.Columns("ext_sensor_col_set");
                var sensors = mCfg.Columns("skin_est_pcb_sensor_col_set");
                if (hotspots.Count == 0) throw new Exception("No skin hotspot columns are set");
                if (sensors.Count == 0) throw new Exception("No sensor columns are set for skin estimation");
                if (single && mAmbCol < 0) throw new Exception("Single-sensor skin estimation needs the ambient column");
                foreach (int h in hotspots)
                {
                    mSpecs.Add(new ModelSpec()
                    {
                        IsSkin = true, Target = h, Sensors = sensors, Single = single, UsesAmbient = single,
                        Filter = mCfg.Text("skin_est_LPF_type"), Period = mCfg.Number("skin_sensor_sampling_period_sec")
                    });
                }
            }

            string ambType = mCfg.Text("amb_est_type");
            if (ambType != "none")
            {
                bool single = CheckType(ambType);
                var sensors = mCfg.Columns("amb_est_pcb_sensor_col_set");
                if (mAmbCol < 0) throw new Exception("Ambient estimation needs the ambient column");
                if (sensors.Count == 0) throw new Exception("No sensor columns are set for ambient estimation");
                mSpecs.Add(new ModelSpec()
                {
                    Target = mAmbCol, Sensors = sensors, Single = single,
                    Filter = mCfg.Text("amb_est_LPF_type"), Period = mCfg.Number("amb_sensor_sampling_period_sec")
                });
            }

            if (mSpecs.Count == 0) throw new Exception("Neither skin nor ambient estimation is requested");

            var columns = mSpecs.SelectMany(s => s.Sensors.Concat(new[] { s.Target })).ToList();
            if (mAmbCol >= 0) columns.Add(mAmbCol);
            mTraces = DataFiles.Load(mCfg.Text("path_to_input_data_files"), mTimeCol, columns, out mHeader);
            foreach (var spec in mSpecs) spec.Name = mHeader[spec.Target];
        }

        private static bool CheckType(string type)
        {
            if (type != "single_sensor" && type != "multi_sensor") throw new Exception("Unknown estimation type " + type);
            return type == "single_sensor";
        }

        public void Fit(Action<double, string> progress)
        {
            for (int m = 0; m < mSpecs.Count; m++)
            {
                progress(5 + 85.0 * m / mSpecs.Count, "Fitting the estimator of " + mSpecs[m].Name + "...");
                var model = FitModel(mSpecs[m]);
                KFold(model);
                mModels.Add(model);
            }
        }

        private FittedModel FitModel(ModelSpec spec)
        {
            double period = 0;
            if (spec.Filter != "none")
            {
                // The sampling period of the sensors; the traces' own mean step when none is given.
                var t = mTraces[0].Time;
                period = spec.Period ?? (t[t.Length - 1] - t[0]) / (t.Length - 1);
                if (period <= 0) throw new Exception("Bad sampling period for the filter of " + spec.Name);
            }
            var series = mTraces.Select(t => Prepare(t, spec, period)).ToList();

            var candidates = spec.Single ? spec.Sensors.Select(s => new[] { s }) : new[] { spec.Sensors.ToArray() };
            FittedModel best = null;
            double bestScore = double.PositiveInfinity;
            foreach (var sensors in candidates)
            {
                var model = new FittedModel()
                {
                    Spec = spec, Series = series, Sensors = sensors, Period = period,
                    Params = sensors.Select(s => 1.0).ToArray()
                };
                double score = Score(model);
                if (spec.Filter != "none") score = TuneFilters(model, score);
                if (best == null || score < bestScore)
                {
                    best = model;
                    bestScore = score;
                }
            }
            return best;
        }

        private Series Prepare(Trace trace, ModelSpec spec, double period)
        {
            Func<double[], double[]> take = v => v;
            if (spec.Filter != "none")
            {
                take = v =>
                {
                    double[] t, r;
                    DataFiles.Resample(trace.Time, v, period, out t, out r);
                    return r;
                };
            }

            var s = new Series()
            {
                Name = trace.Name,
                Target = take(trace.Columns[spec.Target]),
                Sensors = spec.Sensors.Distinct().ToDictionary(c => c, c => take(trace.Columns[c]))
            };
            if (spec.UsesAmbient) s.DAmb = take(trace.Columns[mAmbCol]).Select(v => v - mAmbRef).ToArray();
            // The steady-state share: the last trace_percent_ss percent of the samples, at least one.
            int n = s.Target.Length;
            s.SteadyStart = Math.Max(0, n - Math.Max(1, (int)Math.Ceiling(n * mPercentSS / 100.0)));
            return s;
        }

        /// <summary>Coordinate descent over each sensor's filter constant, keeping whatever lowers the error.</summary>
        private double TuneFilters(FittedModel model, double score)
        {
            int shortest = model.Series.Min(s => s.Target.Length);
            double[] grid = model.Spec.Filter == "rc" ? RcGrid : MaGrid.Where(w => w <= shortest).ToArray();
            for (int pass = 0; pass < 3; pass++)
            {
                bool improved = false;
                for (int j = 0; j < model.Params.Length; j++)
                {
                    foreach (double g in grid)
                    {
                        double old = model.Params[j];
                        if (g == old) continue;
                        model.Params[j] = g;
                        double trial = Score(model);
                        if (trial < score * (1 - 1e-9))
                        {
                            score = trial;
                            improved = true;
                        }
                        else
                        {
                            model.Params[j] = old;
                        }
                    }
                }
                if (!improved) break;
            }
            return Score(model);
        }

        /// <summary>Fits the coefficients and returns the squared error over every sample of every trace.</summary>
        private double Score(FittedModel model)
        {
            Solve(model, model.Series);
            return model.Series.Sum(s => Errors(model, s, 0).Sum(d => d * d));
        }

        /// <summary>
        /// Least squares over the training samples: the steady-state share of each trace, or all samples for a
        /// dynamic estimation. Rank-deficient systems get the minimum-norm solution.
        /// </summary>
        private void Solve(FittedModel model, IEnumerable<Series> training)
        {
            var rows = new List<double[]>();
            var ys = new List<double>();
            foreach (var s in training)
            {
                var x = Filtered(model, s);
                for (int k = mDynamic ? 0 : s.SteadyStart; k < s.Target.Length; k++)
                {
                    if (model.Spec.UsesAmbient)
                    {
                        rows.Add(new[] { x[0][k] - s.DAmb[k], 1.0 });
                        ys.Add(s.Target[k] - s.DAmb[k]);
                    }
                    else
                    {
                        rows.Add(x.Select(xs => xs[k]).ToArray());
                        ys.Add(s.Target[k]);
                    }
                }
            }

            var A = Matrix<double>.Build.DenseOfRowArrays(rows);
            var b = Vector<double>.Build.DenseOfEnumerable(ys);
            Vector<double> c;
            if (A.RowCount >= A.ColumnCount)
            {
                var qr = A.QR(QRMethod.Thin);
                c = qr.R.PseudoInverse() * qr.Q.TransposeThisAndMultiply(b);
            }
            else
            {
                c = A.PseudoInverse() * b;
            }

            if (model.Spec.UsesAmbient)
            {
                model.Coeffs = new[] { c[0] };
                model.Intercept = c[1];
            }
            else
            {
                model.Coeffs = c.ToArray();
                model.Intercept = 0;
            }
        }

        private double[][] Filtered(FittedModel model, Series s)
        {
            return model.Sensors.Select((sensor, j) =>
            {
                double[] raw = s.Sensors[sensor];
                if (model.Spec.Filter == "rc") return DataFiles.EMA(raw, model.Params[j]);
                if (model.Spec.Filter == "ma") return DataFiles.SMA(raw, (int)model.Params[j]);
                return raw;
            }).ToArray();
        }

        /// <summary>Estimate minus measured value from sample <paramref name="start"/> on.</summary>
        private List<double> Errors(FittedModel model, Series s, int start)
        {
            var x = Filtered(model, s);
            var d = new List<double>();
            for (int k = start; k < s.Target.Length; k++)
            {
                double est;
                if (model.Spec.UsesAmbient)
                {
                    est = model.Coeffs[0] * (x[0][k] - s.DAmb[k]) + model.Intercept + s.DAmb[k];
                }
                else
                {
                    est = 0;
                    for (int j = 0; j < x.Length; j++) est += model.Coeffs[j] * x[j][k];
                }
                d.Add(est - s.Target[k]);
            }
            return d;
        }

        /// <summary>
        /// Leave-one-file-out: each trace is estimated by the coefficients fitted on the others (sensor and filter
        /// constants kept). A single trace can only be evaluated against itself.
        /// </summary>
        private void KFold(FittedModel model)
        {
            model.SteadyErrors = new List<double>();
            model.TotalErrors = new List<double>();
            var fold = new FittedModel()
            {
                Spec = model.Spec, Series = model.Series, Sensors = model.Sensors, Params = model.Params, Period = model.Period
            };
            for (int f = 0; f < model.Series.Count; f++)
            {
                var held = model.Series[f];
                Solve(fold, model.Series.Count > 1 ? model.Series.Where(s => s != held) : model.Series);
                model.SteadyErrors.AddRange(Errors(fold, held, held.SteadyStart));
                model.TotalErrors.AddRange(Errors(fold, held, 0));
            }
        }

        public void WriteResults(string path)
        {
            var settings = new XmlWriterSettings() { Indent = true };
            using (var w = XmlWriter.Create(path, settings))
            {
                w.WriteStartElement("ptherm_model");
                w.WriteStartElement("general");
                Value(w, "time_column", mHeader[mTimeCol]);
                if (mAmbCol >= 0) Value(w, "ambient_column", mHeader[mAmbCol]);
                w.WriteEndElement();

                foreach (var model in mModels.Where(m => !m.Spec.IsSkin).Concat(mModels.Where(m => m.Spec.IsSkin)))
                {
                    WriteModel(w, model);
                }

                foreach (var model in mModels)
                {
                    if (mCfg.Flag("steady_state_k_fold_eval")) WriteEval(w, "steady_state", model.Spec.Name, model.SteadyErrors);
                    if (mCfg.Flag("steady_state_and_transient_k_fold_eval")) WriteEval(w, "total", model.Spec.Name, model.TotalErrors);
                }

                foreach (var model in mModels)
                {
                    w.WriteStartElement("error_report");
                    w.WriteAttributeString("name", model.Spec.Name);
                    foreach (var s in model.Series)
                    {
                        var st = Stats(Errors(model, s, 0));
                        w.WriteStartElement("dataset");
                        w.WriteAttributeString("name", s.Name);
                        w.WriteAttributeString("mean", Num(st[0]));
                        w.WriteAttributeString("stddev", Num(st[1]));
                        w.WriteAttributeString("max", Num(st[2]));
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
        }

        private void WriteModel(XmlWriter w, FittedModel model)
        {
            w.WriteStartElement(model.Spec.IsSkin ? "skin" : "ambient");
            if (model.Spec.IsSkin) w.WriteAttributeString("name", model.Spec.Name);
            w.WriteAttributeString("type", model.Spec.UsesAmbient ? "single_sensor" : "multi_sensor");
            Value(w, "ambient_ref", Num(mAmbRef));

            w.WriteStartElement("linear");
            for (int j = 0; j < model.Sensors.Length; j++) Coeff(w, "coeff", mHeader[model.Sensors[j]], model.Coeffs[j]);
            Value(w, "intercept", Num(model.Intercept));
            w.WriteEndElement();

            if (model.Spec.Filter != "none")
            {
                w.WriteStartElement("filter");
                w.WriteAttributeString("type", model.Spec.Filter);
                Value(w, "sampling_time", Num(model.Period));
                for (int j = 0; j < model.Sensors.Length; j++)
                {
                    Coeff(w, model.Spec.Filter == "rc" ? "coeff" : "sma", mHeader[model.Sensors[j]], model.Params[j]);
                }
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }

        private static void WriteEval(XmlWriter w, string type, string name, List<double> errors)
        {
            var st = Stats(errors);
            w.WriteStartElement("eval_error");
            w.WriteAttributeString("type", type);
            w.WriteAttributeString("name", name);
            Value(w, "mean", Num(st[0]));
            Value(w, "max", Num(st[2]));
            Value(w, "stddev", Num(st[1]));
            w.WriteEndElement();
        }

        /// <summary>Mean absolute error, standard deviation of the error, maximum absolute error.</summary>
        private static double[] Stats(List<double> d)
        {
            double mu = d.Average();
            return new[] { d.Average(x => Math.Abs(x)), Math.Sqrt(d.Average(x => (x - mu) * (x - mu))), d.Max(x => Math.Abs(x)) };
        }

        private static void Value(XmlWriter w, string element, string value)
        {
            w.WriteStartElement(element);
            w.WriteAttributeString("value", value);
            w.WriteEndElement();
        }

        private static void Coeff(XmlWriter w, string element, string name, double value)
        {
            w.WriteStartElement(element);
            w.WriteAttributeString("name", name);
            w.WriteAttributeString("value", Num(value));
            w.WriteEndElement();
        }

        private static string Num(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
