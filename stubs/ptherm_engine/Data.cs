// Stand-in for ptherm_engine.exe (see Program.cs): reading the CSV traces, resampling and the low-pass filters.
// Resample, SMA and EMA follow 006 Model/Data.cs DataUtils, which evaluates the fitted models for the plots, so a
// model evaluates there to the estimate it was fitted with here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace PThermEngine
{
    /// <summary>One CSV file: its time axis and the columns the models use.</summary>
    public class Trace
    {
        public string Name;
        public double[] Time;
        public Dictionary<int, double[]> Columns = new Dictionary<int, double[]>();
    }

    public static class DataFiles
    {
        /// <summary>
        /// Every *.csv file of the folder must have the first file's header. Cells are comma-separated and trimmed;
        /// times are seconds or HH:MM:SS.LLL. Only the listed columns are parsed, so separator and text columns of
        /// simulation results are passed over.
        /// </summary>
        public static List<Trace> Load(string dir, int timeCol, IEnumerable<int> columns, out string[] header)
        {
            string[] files = Directory.GetFiles(dir, "*.csv").OrderBy(f => f, StringComparer.Ordinal).ToArray();
            if (files.Length == 0)
            {
                throw new Exception("No .csv data files in " + dir);
            }

            header = null;
            int[] used = columns.Distinct().ToArray();
            var traces = new List<Trace>();
            foreach (string file in files)
            {
                string[] lines = File.ReadAllLines(file);
                string[] head = lines.Length > 0 ? lines[0].Split(',').Select(s => s.Trim()).ToArray() : new string[0];
                if (header == null)
                {
                    header = head;
                    foreach (int c in used.Concat(new[] { timeCol }))
                    {
                        if (c < 0 || c >= header.Length) throw new Exception("Column " + (c + 1) + " is not in the header of " + file);
                    }
                }
                else if (!header.SequenceEqual(head))
                {
                    throw new Exception("The header of " + file + " differs from the header of " + files[0]);
                }

                var time = new List<double>();
                var values = used.ToDictionary(c => c, c => new List<double>());
                for (int n = 1; n < lines.Length; n++)
                {
                    if (lines[n].Trim().Length == 0) continue;
                    string[] fields = lines[n].Split(',');
                    time.Add(Parse(fields, timeCol, true, file, n));
                    foreach (int c in used) values[c].Add(Parse(fields, c, false, file, n));
                }
                if (time.Count < 2)
                {
                    throw new Exception("Fewer than two samples in " + file);
                }

                var trace = new Trace() { Name = Path.GetFileName(file), Time = time.ToArray() };
                foreach (var kv in values) trace.Columns[kv.Key] = kv.Value.ToArray();
                traces.Add(trace);
            }
            return traces;
        }

        private static double Parse(string[] fields, int col, bool isTime, string file, int line)
        {
            string cell = col < fields.Length ? fields[col].Trim() : "";
            double value;
            if (double.TryParse(cell, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) return value;

            string[] hms = cell.Split(':');
            uint hours, minutes;
            double seconds;
            if (isTime && hms.Length == 3 && uint.TryParse(hms[0], out hours) && uint.TryParse(hms[1], out minutes)
                && double.TryParse(hms[2], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            {
                return seconds + 60 * (minutes + 60.0 * hours);
            }
            throw new Exception(string.Format("{0}, line {1}, column {2}: '{3}' is not a number", Path.GetFileName(file), line + 1, col + 1, cell));
        }

        /// <summary>Samples onto t0, t0+P, ... up to the last time, interpolating linearly between neighbours.</summary>
        public static void Resample(double[] time, double[] values, double period, out double[] newTime, out double[] newValues)
        {
            const double EPS = 0.000001;
            var t = new List<double>() { time[0] };
            var v = new List<double>() { values[0] };
            double tick = time[0] + period;
            int i = 1;
            while (i < time.Length)
            {
                if (time[i] < tick)
                {
                    ++i;
                }
                else if (Math.Abs(tick - time[i]) < EPS)
                {
                    t.Add(time[i]);
                    v.Add(values[i]);
                    tick += period;
                    ++i;
                }
                else
                {
                    double x = (tick - time[i - 1]) / (time[i] - time[i - 1]);
                    t.Add(tick);
                    v.Add((1 - x) * values[i - 1] + x * values[i]);
                    tick += period;
                }
            }
            newTime = t.ToArray();
            newValues = v.ToArray();
        }

        /// <summary>Moving average over the last <paramref name="window"/> samples, padded with the first.</summary>
        public static double[] SMA(double[] values, int window)
        {
            var res = (double[])values.Clone();
            if (window < 2 || values.Length < 2) return res;
            double s = res[0];
            for (int t = 1; t < values.Length; ++t)
            {
                s += (values[t] - values[Math.Max(t - window, 0)]) / window;
                res[t] = s;
            }
            return res;
        }

        /// <summary>Exponential (recursive, RC) moving average: y[k] = a*x[k] + (1-a)*y[k-1].</summary>
        public static double[] EMA(double[] values, double coeff)
        {
            var res = (double[])values.Clone();
            for (int t = 1; t < values.Length; ++t)
                res[t] = coeff * res[t] + (1 - coeff) * res[t - 1];
            return res;
        }
    }
}
