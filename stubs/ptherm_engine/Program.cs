// Stand-in for ptherm_engine.exe, the estimation program that PTherm (006 Model/Engine.cs) runs beside its assembly.
// It reads the configuration file Engine.WriteConfig writes and the CSV files it names, fits the requested linear
// estimators by least squares and writes results.xml in the schema 006 Model/ResultsReader.cs reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace PThermEngine
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                if (args.Length != 1)
                {
                    throw new Exception("Usage: ptherm_engine <configuration file>");
                }

                var cfg = EngineConfig.Read(args[0]);
                Progress(0, "Reading data files...");
                var run = new Estimation(cfg);
                run.Load();
                run.Fit(Progress);
                Progress(95, "Writing results...");
                string outDir = cfg.Text("path_to_results_folder");
                Directory.CreateDirectory(outDir);
                run.WriteResults(Path.Combine(outDir, "results.xml"));
                Progress(100, "Done");
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("-E- " + ex.Message);
                return 1;
            }
        }

        // The line form Engine.OnOutputDataReceived parses: the character before the colon is dropped.
        public static void Progress(double percent, string message)
        {
            Console.WriteLine("- Progress(%): {0}%: {1}", Math.Round(percent).ToString(CultureInfo.InvariantCulture), message);
            Console.Out.Flush();
        }
    }

    /// <summary>
    /// The MATLAB-style "key = value % comment" lines Engine.WriteConfig writes: quoted strings, [a, b] vectors of
    /// 1-based column numbers ("[]" for none), numbers with a dot decimal point, and true/false.
    /// </summary>
    public class EngineConfig
    {
        private readonly Dictionary<string, string> mValues = new Dictionary<string, string>();

        public static EngineConfig Read(string path)
        {
            var cfg = new EngineConfig();
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = StripComment(raw).Trim();
                int eq = line.IndexOf('=');
                if (eq > 0)
                {
                    cfg.mValues[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
            return cfg;
        }

        private static string StripComment(string line)
        {
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == '\'') quoted = !quoted;
                else if (line[i] == '%' && !quoted) return line.Substring(0, i);
            }
            return line;
        }

        private string Raw(string key)
        {
            string value;
            return mValues.TryGetValue(key, out value) ? value : null;
        }

        public string Text(string key)
        {
            string value = Raw(key);
            if (value == null)
            {
                throw new Exception("Missing setting " + key);
            }
            return value.Length >= 2 && value[0] == '\'' && value[value.Length - 1] == '\'' ? value.Substring(1, value.Length - 2) : value;
        }

        /// <summary>Zero-based column indices; a missing key or "[]" gives an empty list.</summary>
        public List<int> Columns(string key)
        {
            string value = Raw(key) ?? "[]";
            return value.Trim('[', ']').Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => int.Parse(s, CultureInfo.InvariantCulture) - 1).ToList();
        }

        public double? Number(string key)
        {
            string value = Raw(key);
            if (value == null || value == "[]") return null;
            return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public bool Flag(string key)
        {
            return Raw(key) == "true";
        }
    }
}
