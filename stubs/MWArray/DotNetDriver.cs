// Stand-in for the MATLAB runtime: the DotNetDriver function compiled into the curve fitter component
// (CurveFitterDriver.ctf), which no registry serves. It fits exponential heating terms, with MathNet, to
// the traces in the run folder that the curve-fit wizard writes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Optimization;
using MathWorks.MATLAB.NET.Arrays;

namespace MathWorks.MATLAB.NET.Utility
{
    /// <summary>
    /// DotNetDriver(input_dir, control). The run folder holds
    /// knobs.txt ("name = value % comment": num_exp_terms, min_time_constant, max_time_constant),
    /// sources.txt ("Source&lt;n&gt;.txt TAB source name"), s_power.txt ("Source&lt;n&gt; TAB power in W
    /// applied while that source was measured") and the Source&lt;n&gt;.txt traces (tab-separated, a header
    /// row, the time in seconds first). Each trace of each source is fitted as
    /// T(t) = T0 + P * sum_i R_i * (1 - exp(-t / tau_i)), t from the first sample, and fit_results.txt gets
    /// one row per source and trace: source, trace, R_1, Tau_1, ..., R_k, Tau_k, T0, RMS error.
    /// The control object (the curve fit engine) is given Progress (0..1) and Status; setting its Cancel
    /// stops the run before the next trace, and no results are written.
    /// </summary>
    internal static class DotNetDriver
    {
        public const string ResultsFileName = "fit_results.txt";

        public static void Run(MWArray[] argsIn)
        {
            string dir = argsIn[0].ToString();
            object control = argsIn.Length > 1 ? ((MWObjectArray)argsIn[1]).Value : null;

            var knobs = ReadKnobs(Path.Combine(dir, "knobs.txt"));
            int terms = (int)GetKnob(knobs, "num_exp_terms", 3);
            double minTau = GetKnob(knobs, "min_time_constant", 1);
            double maxTau = GetKnob(knobs, "max_time_constant", 100000);
            if (terms < 1)
                throw new InvalidDataException("knobs.txt: num_exp_terms must be at least 1.");

            var sources = ReadPairs(Path.Combine(dir, "sources.txt"));
            var powers = ReadPairs(Path.Combine(dir, "s_power.txt"));
            if (sources.Count == 0)
                throw new InvalidDataException("sources.txt names no source.");

            var traces = new List<Tuple<string, string, double, double[], double[]>>();
            foreach (var source in sources)
            {
                string powerText;
                if (!powers.TryGetValue(Path.GetFileNameWithoutExtension(source.Key), out powerText))
                    throw new InvalidDataException("s_power.txt gives no power for " + source.Key + ".");
                double power = ParseNumber(powerText);
                string[] header;
                List<double[]> columns = ReadTraceFile(Path.Combine(dir, source.Key), out header);
                for (int i = 1; i < header.Length; i++)
                    traces.Add(Tuple.Create(source.Value, header[i], power, columns[0], columns[i]));
            }

            var results = new StringBuilder("Source\tTrace");
            for (int i = 1; i <= terms; i++)
                results.AppendFormat("\tR{0}\tTau{0}", i);
            results.Append("\tT0\tRMSError\r\n");
            for (int n = 0; n < traces.Count; n++)
            {
                if (IsCancelled(control))
                    return;
                var trace = traces[n];
                SetControl(control, "Status", string.Format("Fitting '{0}' for source '{1}' ({2} of {3})", trace.Item2, trace.Item1, n + 1, traces.Count));
                double[] r, tau;
                double t0, rms;
                FitTrace(trace.Item4, trace.Item5, trace.Item3, terms, minTau, maxTau, out r, out tau, out t0, out rms);
                results.Append(trace.Item1).Append('\t').Append(trace.Item2);
                for (int i = 0; i < terms; i++)
                    results.Append('\t').Append(Format(r[i])).Append('\t').Append(Format(tau[i]));
                results.Append('\t').Append(Format(t0)).Append('\t').Append(Format(rms)).Append("\r\n");
                SetControl(control, "Progress", (double)(n + 1) / traces.Count);
            }
            if (IsCancelled(control))
                return;
            File.WriteAllText(Path.Combine(dir, ResultsFileName), results.ToString());
            SetControl(control, "Status", "Curve fit complete.");
        }

        /// <summary>
        /// Variable projection: for given time constants the T0 and R_i are a linear least-squares
        /// fit, so only the logarithms of the time constants are searched (Nelder-Mead, restarted
        /// from its own result). The terms come back sorted by time constant.
        /// </summary>
        private static void FitTrace(double[] time, double[] temp, double power, int terms, double minTau, double maxTau,
            out double[] r, out double[] tau, out double t0, out double rms)
        {
            if (power == 0)
                throw new InvalidDataException("A source has zero power; its heating curves cannot be fitted.");
            if (time.Length < 2 * terms + 2)
                throw new InvalidDataException("A trace has too few samples for " + terms + " exponential terms.");
            double[] t = time.Select(x => x - time[0]).ToArray();
            Vector<double> y = Vector<double>.Build.DenseOfArray(temp);
            double span = t[t.Length - 1];

            // Returns T0, R_1..R_k and the residual norm for the given log time constants.
            Func<Vector<double>, Tuple<Vector<double>, double>> solve = u =>
            {
                var x = Matrix<double>.Build.Dense(t.Length, terms + 1);
                for (int k = 0; k < t.Length; k++)
                {
                    x[k, 0] = 1;
                    for (int i = 0; i < terms; i++)
                        x[k, i + 1] = power * (1 - Math.Exp(-t[k] / Clamp(Math.Exp(u[i]), minTau, maxTau)));
                }
                Vector<double> coefficients = x.QR().Solve(y);
                return Tuple.Create(coefficients, (x * coefficients - y).L2Norm());
            };
            Func<Vector<double>, double> objective = u =>
            {
                double residual = solve(u).Item2;
                return double.IsNaN(residual) ? double.MaxValue : residual * residual / t.Length;
            };

            // Start from time constants spread evenly on a log scale over the measured span.
            var guess = Vector<double>.Build.Dense(terms, i => Math.Log(Clamp(span / 50 * Math.Pow(25, terms == 1 ? 0.5 : (double)i / (terms - 1)), minTau, maxTau)));
            var simplex = new NelderMeadSimplex(1e-9, 20000);
            for (int pass = 0; pass < 3; pass++)
                guess = simplex.FindMinimum(ObjectiveFunction.Value(objective), guess).MinimizingPoint;

            var fit = solve(guess);
            var order = Enumerable.Range(0, terms).OrderBy(i => guess[i]).ToArray();
            r = order.Select(i => fit.Item1[i + 1]).ToArray();
            tau = order.Select(i => Clamp(Math.Exp(guess[i]), minTau, maxTau)).ToArray();
            t0 = fit.Item1[0];
            rms = fit.Item2 / Math.Sqrt(t.Length);
        }

        private static double Clamp(double value, double min, double max)
        {
            return Math.Max(min, Math.Min(max, value));
        }

        private static Dictionary<string, string> ReadKnobs(string path)
        {
            var knobs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Split('%')[0];
                int eq = line.IndexOf('=');
                if (eq > 0)
                    knobs[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().TrimEnd(';');
            }
            return knobs;
        }

        private static double GetKnob(Dictionary<string, string> knobs, string name, double defaultValue)
        {
            string text;
            return knobs.TryGetValue(name, out text) ? ParseNumber(text) : defaultValue;
        }

        /// <summary>Tab-separated "key TAB value" lines, in file order.</summary>
        private static Dictionary<string, string> ReadPairs(string path)
        {
            var pairs = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(path).Where(l => l.Trim().Length > 0))
            {
                string[] parts = line.Split('\t');
                pairs[parts[0].Trim()] = parts.Length > 1 ? parts[1].Trim() : "";
            }
            return pairs;
        }

        /// <summary>
        /// Reads the header and the numeric columns; rows whose time is not a number (such as blank
        /// lines) are left out. Times may also be written as [d.]hh:mm:ss[.fff].
        /// </summary>
        private static List<double[]> ReadTraceFile(string path, out string[] header)
        {
            string[] lines = File.ReadAllLines(path);
            if (lines.Length == 0)
                throw new InvalidDataException(Path.GetFileName(path) + " is empty.");
            header = lines[0].Split('\t');
            var rows = new List<double[]>();
            foreach (string line in lines.Skip(1))
            {
                string[] cells = line.Split('\t');
                double time;
                TimeSpan span;
                if (double.TryParse(cells[0], NumberStyles.Float, CultureInfo.InvariantCulture, out time)) { }
                else if (TimeSpan.TryParse(cells[0], CultureInfo.InvariantCulture, out span))
                    time = span.TotalSeconds;
                else
                    continue;
                if (cells.Length < header.Length)
                    throw new InvalidDataException(Path.GetFileName(path) + " has a row with missing values at time " + cells[0] + ".");
                var row = new double[header.Length];
                row[0] = time;
                for (int i = 1; i < header.Length; i++)
                    row[i] = ParseNumber(cells[i]);
                rows.Add(row);
            }
            return Enumerable.Range(0, header.Length).Select(i => rows.Select(row => row[i]).ToArray()).ToList();
        }

        private static double ParseNumber(string text)
        {
            double value;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ||
                double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
                return value;
            throw new InvalidDataException("'" + text + "' is not a number.");
        }

        private static string Format(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        private static bool IsCancelled(object control)
        {
            var cancel = control == null ? null : control.GetType().GetProperty("Cancel");
            return cancel != null && (bool)cancel.GetValue(control, null);
        }

        private static void SetControl(object control, string name, object value)
        {
            var property = control == null ? null : control.GetType().GetProperty(name);
            if (property != null)
                property.SetValue(control, value, null);
        }
    }
}
