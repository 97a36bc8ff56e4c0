/*
 * Holds transient temperature traces grouped by trace type and trace name, keeps a list of thermal
 * events, and writes or reads both as a text file whose header and rows are split into
 * pipe-separated sections of comma-separated values. SetTraceValue is the single way points get
 * in: it creates series, raises MaxTime and records each name once in the per-type name list that
 * later fixes the saved header order. Load parses the header into those name lists, feeds every
 * row back through SetTraceValue, and then calls CheckForInvalidData, which drops series holding
 * NaN or infinity and throws. Setting FolderPath generates FileName from CompletedAt when none is
 * set and rebuilds Name, so CompletedAt must be set before the first FolderPath assignment. Copy
 * rebuilds its data through SetTraceValue.
 */
namespace Intel.NORLAVEX.TTC.Models.Results
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Text;
    using Intel.NORLAVEX.Common;
    using Intel.NORLAVEX.Common.Extensions;
    using Intel.NORLAVEX.Common.Interfaces;
    using Intel.NORLAVEX.Common.Models;
    using Intel.NORLAVEX.Common.Utilities;
    using Intel.NORLAVEX.TTC.Enums;
    using Intel.NORLAVEX.TTC.Interfaces.Characterization;
    using Intel.NORLAVEX.TTC.Interfaces.Engine;
    using Intel.NORLAVEX.TTC.Interfaces.Results;
    using Intel.NORLAVEX.TTC.Models.Characterization;
    using MathNet.Numerics.Interpolation;

    public class CalculatedResults : ICalculatedResults, IThermalTraceValueTarget
    {
        /// <summary>
        /// Marks section boundaries in the header and in each row: time, ambient, thermal sensors,
        /// thermal sources, front skin, back skin, sources, events, then an optional
        /// characterization location. Load splits on its first character.
        /// </summary>
        private const string SERIES_SEPARATOR = "|";
        private string _folderPath;

        /// <summary>
        /// The outer key is the trace type and the inner key is the trace name. Each list keeps its
        /// points in insertion order. GetTimeSlice and CreateCsvResults treat a point's position in
        /// the list as its time index, so every series is expected to hold one point per time, in
        /// the same order.
        /// </summary>
        private readonly Dictionary<TransientTraceType, Dictionary<string, List<IDataPoint>>> _data = new Dictionary
            <TransientTraceType, Dictionary<string, List<IDataPoint>>>();

        /// <summary>
        /// Events are kept in the order they were added. CreateCsvResults writes at most one event
        /// per row time.
        /// </summary>
        private readonly List<IThermalEvent> _thermalEvents = new List<IThermalEvent>();
        private ConfigFile _characterizationFileUsed;

        /// <summary>
        /// An inner dictionary is created up front for all six trace types. This lets the
        /// _data[traceType] lookups in the rest of the class index these types without a
        /// missing-key check.
        /// </summary>
        public CalculatedResults()
        {
            SourceNames = new List<string>();
            ThermalSensorsNames = new List<string>();
            ThermalSourceNames = new List<string>();
            BackSkinPointNames = new List<string>();
            FrontSkinPointNames = new List<string>();

            _data[TransientTraceType.Sources] = new Dictionary<string, List<IDataPoint>>();
            _data[TransientTraceType.ThermalSensors] = new Dictionary<string, List<IDataPoint>>();
            _data[TransientTraceType.ThermalSources] = new Dictionary<string, List<IDataPoint>>();
            _data[TransientTraceType.FrontSkinPoints] = new Dictionary<string, List<IDataPoint>>();
            _data[TransientTraceType.BackSkinPoints] = new Dictionary<string, List<IDataPoint>>();
            _data[TransientTraceType.Ambient] = new Dictionary<string, List<IDataPoint>>();
        }

        public string Name { get; private set; }

        /// <summary>
        /// Returns the directory part of Name. SetName builds Name as the trimmed folder plus the
        /// file name, so this yields that trimmed folder. It is null while Name is still null.
        /// </summary>
        public string ShortName
        {
            get
            {
                string directory = Path.GetDirectoryName(Name);
                return directory;
            }
        }

        public DateTime CompletedAt { get; set; }

        /// <summary>
        /// The setter generates a file name only while FileName is null, then always rebuilds Name.
        /// Load assigns FileName before this property, so a loaded file keeps its own name.
        /// </summary>
        public string FolderPath
        {
            get { return _folderPath; }
            set
            {
                _folderPath = value;

                if (FileName == null)
                {
                    FileName = CreateFileName();
                }

                SetName();
            }
        }

        public string FileName { get; set; }

        public string FullFilePath { get; private set; }

        /// <summary>
        /// Assigning a different ConfigFile reloads Characterization from it, and assigning null
        /// clears it. Assigning the same instance does nothing, so a Characterization that was set
        /// directly is left in place.
        /// </summary>
        public ConfigFile CharacterizationFileUsed
        {
            get { return _characterizationFileUsed; }
            set
            {
                if (_characterizationFileUsed != value)
                {
                    _characterizationFileUsed = value;

                    if (value != null)
                    {
                        Characterization = _characterizationFileUsed.GetCharacterization(false);
                    }
                    else
                    {
                        Characterization = null;
                    }
                }
            }
        }

        public ITransientCharacterization Characterization { get; set; }

        public bool HasBeenSaved { get; private set; }

        /// <summary>
        /// SetMaxTime only ever raises this value. Because it starts at 0, data containing only
        /// negative times leaves it at 0.
        /// </summary>
        public double MaxTime { get; set; }

        /// <summary>
        /// Rebuilt on every access from the Sources series only, as distinct X values in first-seen
        /// order. For example, two sources both sampled at 0, 1 and 2 give [0, 1, 2]. Times that
        /// appear only in ambient or other trace types are left out, and with no source series the
        /// list is empty, so CreateCsvResults writes no rows.
        /// </summary>
        public List<double> Times
        {
            get
            {
                IEnumerable<double> timesFromAllSeries = _data[TransientTraceType.Sources].Values.SelectMany<List<IDataPoint>, double>(
                        item => item.Select(data => data.XValue));

                return timesFromAllSeries.Distinct().ToList();
            }
        }

        public List<string> ThermalSensorsNames { get; private set; }

        public List<string> ThermalSourceNames { get; private set; }

        public List<string> SourceNames { get; private set; }

        public List<string> FrontSkinPointNames { get; private set; }

        public List<string> BackSkinPointNames { get; private set; }
        
        /// <summary>
        /// Keeps a running maximum that starts at 0 and replaces the winner only on a strictly
        /// larger peak, so ties go to the earlier series. For example, peaks A=40, B=55, C=55
        /// return B. It returns null when there are no series or every peak is at most 0. A series
        /// with no points makes Max throw.
        /// </summary>
        public string GetHighestSeriesName(TransientTraceType traceType)
        {
            double maximum = 0;
            string highest = null;

            var series = GetSeries(traceType);

            series.Apply(series1 =>
            {
                var seriesMax = series1.Value.Max(data => data.YValue);

                if (seriesMax > maximum)
                {
                    maximum = seriesMax;
                    highest = series1.Key;
                }
            });

            return highest;
        }

        /// <summary>
        /// Flattens every Y value of the type. Max over an empty sequence throws
        /// InvalidOperationException, so the type needs at least one point; GetMinimum behaves the
        /// same way.
        /// </summary>
        public double GetMaximum(TransientTraceType traceType)
        {
            var series = GetSeries(traceType);

            return series.SelectMany(item => item.Value.Select(data => data.YValue)).Max();
        }

        public double GetMinimum(TransientTraceType traceType)
        {
            var series = GetSeries(traceType);

            return series.SelectMany(item => item.Value.Select(data => data.YValue)).Min();
        }

        #region Derived Properties

        /// <summary>
        /// These are recomputed on every read by scanning all points of their type.
        /// </summary>
        public string HottestThermalSensor { get { return GetHighestSeriesName(TransientTraceType.ThermalSensors); } }

        public string HottestThermalSource { get { return GetHighestSeriesName(TransientTraceType.ThermalSources); } }

        public string HottestFrontSkinPoint { get { return GetHighestSeriesName(TransientTraceType.FrontSkinPoints); } }

        public string HottestBackSkinPoint { get { return GetHighestSeriesName(TransientTraceType.BackSkinPoints); } }

        public string HighestSource { get { return GetHighestSeriesName(TransientTraceType.Sources); } }

        /// <summary>
        /// This value is only stored here and carried over by Copy.
        /// </summary>
        public int MultiIdentifier { get; set; }
        #endregion Derived Properties

        #region Setter Methods

        /// <summary>
        /// Ambient always uses the name "Ambient", so there is a single ambient series and any
        /// passed name is ignored. For every other type, a null name drops the point silently. A
        /// repeated time is appended as another point and does not replace the earlier one. Ambient
        /// falls through SaveName's default case, so it never enters a name list.
        /// </summary>
        public void SetTraceValue(TransientTraceType traceType, double time, double temperature, string traceName = null)
        {
            if (traceType == TransientTraceType.Ambient)
            {
                traceName = TransientTraceType.Ambient.ToString();
            }

            if (traceName == null)
            {
                return;
            }

            if (!_data[traceType].ContainsKey(traceName))
            {
                _data[traceType].Add(traceName, new List<IDataPoint>());
            }

            _data[traceType][traceName].Add(new DataPoint(time, temperature));

            SetMaxTime(time);
            SaveName(traceType, traceName);
        }

        #endregion Setter Methods

        #region Getter Methods

        /// <summary>
        /// Returns the stored list itself, so a caller that edits it changes these results. Returns
        /// null when the name is null or has no series.
        /// </summary>
        public List<IDataPoint> GetTraceSeries(TransientTraceType traceType, string traceName = null)
        {
            if (traceType == TransientTraceType.Ambient)
            {
                traceName = TransientTraceType.Ambient.ToString();
            }

            if (traceName == null)
            {
                return null;
            }

            var result = _data[traceType].Keys.Contains(traceName) ? _data[traceType][traceName] : null;

            return result;
        }

        /// <summary>
        /// Finds the position of the time in Times using exact double equality, then takes the
        /// point at that position from every series of the type. For example, with Times [0, 0.5,
        /// 1] and time 0.5 the index is 1, so each series' second point is used. Returns null for a
        /// time that is not present. A series with fewer points than the index throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public Dictionary<string, IDataPoint> GetTimeSlice(TransientTraceType traceType, double time)
        {
            if (!Times.Contains(time))
            {
                return null;
            }

            Dictionary<string, IDataPoint> timeSlice = new Dictionary<string, IDataPoint>();
            int timeIndex = Times.IndexOf(time);

            _data[traceType].Apply(item =>
            {
                var traceName = item.Key;
                var dataPoint = item.Value[timeIndex];

                timeSlice.Add(traceName, dataPoint);
            });

            return timeSlice;
        }

        /// <summary>
        /// Returns a new list, so callers cannot add or remove stored events. The event objects
        /// themselves are shared.
        /// </summary>
        public List<IThermalEvent> GetThermalEvents()
        {
            return _thermalEvents.ToList();
        }

        #endregion Getter Methods

        #region I/O Methods
        public void AddThermalEvent(IThermalEvent thermalEvent)
        {
            _thermalEvents.Add(thermalEvent);
        }

        /// <summary>
        /// Requires FolderPath and creates the folder when needed. WriteAllText replaces any
        /// existing file at that path. FullFilePath is fixed here from FolderPath and FileName at
        /// save time.
        /// </summary>
        public void Save()
        {
            if (FolderPath == null)
            {
                throw new ArgumentException("Unable to save results: target folder path not set.");
            }

            FileUtilities.EnsureDirectoryExists(FolderPath);

            FullFilePath = Path.Combine(FolderPath, FileName);
            string csvResult = CreateCsvResults();
            File.WriteAllText(FullFilePath, csvResult);
            HasBeenSaved = true;
        }

        /// <summary>
        /// Builds the name as base name, underscore, CompletedAt in the configured format, dot,
        /// extension. ExtractTimeStamp reads a timestamp back only when the name without its
        /// extension splits into exactly three underscore-separated parts.
        /// </summary>
        private string CreateFileName()
        {
            string filename = string.Format("{0}_{1}.{2}",
                    ConfigSettings.ResultsFileName,
                    CompletedAt.ToString(ConfigSettings.ResultsFileNameTimestampFormat),
                    ConfigSettings.ResultsFileExtension);

            return filename;
        }

        /// <summary>
        /// Runs the full load, which parses the timestamp with the default format and culture, and
        /// then parses the file name again with the caller's format and culture, replacing
        /// CompletedAt.
        /// </summary>
        public void Load(string filePath, string format, string culture)
        {
            this.Load(filePath);

            this.CompletedAt = this.ExtractTimeStamp(Path.GetFileName(filePath), format, culture);
        }

        /// <summary>
        /// The path fields and timestamp are set before the file is read, so an empty file still
        /// leaves them filled in. Data is added on top of any existing series; nothing is cleared
        /// first.
        /// </summary>
        public void Load(string filePath)
        {
            HasBeenSaved = true;

            FullFilePath = filePath;
            FileName = Path.GetFileName(filePath);
            CompletedAt = ExtractTimeStamp(Path.GetFileName(filePath));
            FolderPath = Path.GetDirectoryName(filePath);

            List<string> lines = File.ReadAllLines(filePath).ToList();

            if (lines.Count == 0)
            {
                return;
            }

            // Header sections by position: 0 time, 1 ambient, 2 thermal sensor names, 3 thermal
            // source names, 4 front skin names, 5 back skin names, 6 source names, 7 the event
            // column title, and 8 the characterization location when one was saved. A missing
            // section gives an empty name list.
            var headerChunks = lines.First().SplitOn(SERIES_SEPARATOR[0], true).ToList();

            if (headerChunks.Count == 0)
            {
                return;
            }

            List<string> thermalSensorNames = headerChunks.Count > 2 ? headerChunks[2].SplitOnComma(true).ToList() : new List<string>();
            List<string> thermalSourceNames = headerChunks.Count > 3 ? headerChunks[3].SplitOnComma(true).ToList() : new List<string>();
            List<string> frontSkinPointNames = headerChunks.Count > 4 ? headerChunks[4].SplitOnComma(true).ToList() : new List<string>();
            List<string> backSkinPointNames = headerChunks.Count > 5 ? headerChunks[5].SplitOnComma(true).ToList() : new List<string>();
            List<string> sourceNames = headerChunks.Count > 6 ? headerChunks[6].SplitOnComma(true).ToList() : new List<string>();

            // CreateCsvResults joins header tokens with ", ", so the location picks up a comma.
            // Removing every comma also removes any comma that is part of the location itself.
            var characterizationFileName = headerChunks.Count > 8 ? headerChunks[8].Replace(",", "") : null;

            // In a file with one section fewer, section 6 holds only the event column title. This
            // check rejects such a file before any data is read.
            if (sourceNames.Count == 1 && sourceNames.First() == "Thermal Events")
            {
                throw new Exception("Results missing Thermal Sources section. Please rerun calculations.");
            }

            // The property is cleared first, so it stays null if building the ConfigFile or
            // loading its characterization throws. The empty catch discards that exception and
            // loading continues.
            CharacterizationFileUsed = null;

            try
            {
                CharacterizationFileUsed = !characterizationFileName.IsEmpty()
                                               ? new ConfigFile() { Location = characterizationFileName }
                                               : null;
            }
            catch (Exception)
            {
            }

            // After the header is removed, every remaining line is treated as a data row.
            lines.RemoveAt(0);

            lines.Apply(line =>
            {
                // Rows use the same section layout as the header. Only the first comma-separated
                // item is read from the time and ambient sections, and the event cell is the first
                // item of section 7.
                var valueChunks = line.SplitOn(SERIES_SEPARATOR[0], true).ToList();

                var timeValue = valueChunks.Count > 0 ? valueChunks[0].SplitOnComma(true).ToList().First() : null;
                var ambientValue = valueChunks.Count > 1 ? valueChunks[1].SplitOnComma(true).ToList().First() : null;
                var thermalSensors = valueChunks.Count > 2 ? valueChunks[2].SplitOnComma(true).ToList() : new List<string>();
                var thermalSources = valueChunks.Count > 3 ? valueChunks[3].SplitOnComma(true).ToList() : new List<string>();
                var frontSkins = valueChunks.Count > 4 ? valueChunks[4].SplitOnComma(true).ToList() : new List<string>();
                var backSkins = valueChunks.Count > 5 ? valueChunks[5].SplitOnComma(true).ToList() : new List<string>();
                var sources = valueChunks.Count > 6 ? valueChunks[6].SplitOnComma(true).ToList() : new List<string>();
                var eventText = valueChunks.Count > 7 ? valueChunks[7].SplitOnComma(true).ToList().FirstOrDefault() : null;

                var time = timeValue.ToDouble();

                var ambientTemperature = ambientValue.ToDouble();

                SetTraceValue(TransientTraceType.Ambient, time, ambientTemperature);

                // Values are matched to names by position within each section, using a counter
                // that is reset before every section. A row with more values than header names
                // throws ArgumentOutOfRangeException.
                var index = 0;
                thermalSensors.Apply(valueText =>
                                         {
                                             var traceName = thermalSensorNames[index++];
                                             var temperature = valueText.ToDouble();
                                             SetTraceValue(TransientTraceType.ThermalSensors, time, temperature, traceName);
                                         });

                index = 0;
                thermalSources.Apply(valueText =>
                {
                    var traceName = thermalSourceNames[index++];
                    var temperature = valueText.ToDouble();
                    SetTraceValue(TransientTraceType.ThermalSources, time, temperature, traceName);
                });

                index = 0;
                frontSkins.Apply(valueText =>
                {
                    var traceName = frontSkinPointNames[index++];
                    var temperature = valueText.ToDouble();
                    SetTraceValue(TransientTraceType.FrontSkinPoints, time, temperature, traceName);
                });

                index = 0;
                backSkins.Apply(valueText =>
                {
                    var traceName = backSkinPointNames[index++];
                    var temperature = valueText.ToDouble();
                    SetTraceValue(TransientTraceType.BackSkinPoints, time, temperature, traceName);
                });

                index = 0;
                sources.Apply(valueText =>
                {
                    var traceName = sourceNames[index++];
                    var temperature = valueText.ToDouble();
                    SetTraceValue(TransientTraceType.Sources, time, temperature, traceName);
                });

                // The event is stored with this row's time, which is what CreateCsvResults later
                // uses to put it back on the same row.
                if (!eventText.IsEmpty())
                {
                    IThermalEvent thermalEvent = ThermalEvent.FromCellFormat(eventText, time);
                    AddThermalEvent(thermalEvent);
                }
            });

            // This runs after every row has been added. If any series is removed, the exception
            // leaves Load with the remaining valid data already loaded.
            CheckForInvalidData();
        }

        #endregion I/O Methods

        /// <summary>
        /// This method checks for invalid data in the results collection based on trace type.
        ///  The method loops through every trace type in the results collection.
        ///  Inside the trace type loop, it iterates through all of the traces for the current trace type, and copies them into a collection of type string.
        ///  Then it loops over that collection and checks for invalid data, which is data that is either NaN or Infinity.
        ///  If it finds invalid data, then the trace is removed from the results collection for the current trace type and added to a string
        ///  of invalid traces that was declared at the top of the method. After the checking for invalid data in every trace type, if the data was found to be invalid
        ///  through a bool variable, then an inavlid data exception is thrown. The exception string contains an iteration through the collection of invalid traces to construct
        ///  the exceptionString to contain all the names of the invalid traces so the user knows their results files had invalid data.
        /// </summary>
        public void CheckForInvalidData()
        {
            bool isInvalidData = false;
            List<string> invalidTraces = new List<string>();

            foreach (TransientTraceType type in _data.Keys)
            {
                // The keys are copied into their own list first, because removing from a
                // Dictionary while enumerating its Keys throws InvalidOperationException.
                List<string> keylist = new List<string>();
                _data[type].Keys.Apply(item => 
                    {
                        keylist.Add(item);
                    });

                foreach(string trace in keylist) 
                {
                    // The check covers both time and temperature. A single bad point removes the
                    // whole series.
                    if (_data[type][trace].Any(pt => double.IsNaN(pt.XValue) || double.IsInfinity(pt.XValue) || double.IsNaN(pt.YValue) || double.IsInfinity(pt.YValue)))
                    {
                        isInvalidData = true;
                        // The name goes too, so a later save writes no header for the dropped
                        // series.
                        _data[type].Remove(trace);
                        (type == TransientTraceType.ThermalSensors ? ThermalSensorsNames : type == TransientTraceType.ThermalSources ? ThermalSourceNames :
                            type == TransientTraceType.FrontSkinPoints ? FrontSkinPointNames : type == TransientTraceType.BackSkinPoints ? BackSkinPointNames :
                            type == TransientTraceType.Sources ? SourceNames : new List<string>()).Remove(trace);
                        invalidTraces.Add(trace);
                    }
                }
            }

            // The message lists trace names only, without their types, so a name used in two types
            // can appear twice.
            if (isInvalidData)
            {
                string invalidData = string.Format("One or more data series contained invalid data (either NaN or infinity), and have been removed. Traces: [{0}]",
                            string.Join(", ", invalidTraces));
                throw new InvalidDataException(invalidData);
            }
        }

        /// <summary>
        /// Returns the stored inner dictionary itself, so changes made through it affect this
        /// object. Callers such as GetHighestSeriesName enumerate it directly.
        /// </summary>
        public Dictionary<string, List<IDataPoint>> GetSeries(TransientTraceType traceType)
        {
            return _data[traceType];
        }

        /// <summary>
        /// This method provides a deep copy of the current calculated results containing all the data.
        /// </summary>
        public ICalculatedResults Copy()
        {
            // Initializers run in the order written. The CharacterizationFileUsed setter reloads a
            // characterization for the copy from the same ConfigFile instance. When FolderPath is
            // set, FileName is still null on the copy, so the setter generates a file name from
            // the copied CompletedAt and recomputes Name. FileName then receives the source's
            // value, but Name keeps the recomputed one.
            CalculatedResults copy = new CalculatedResults()
                                         {
                                             Name = this.Name,
                                             CharacterizationFileUsed = this.CharacterizationFileUsed,
                                             CompletedAt = this.CompletedAt,
                                             FolderPath = this.FolderPath,
                                             FullFilePath = this.FullFilePath,
                                             FileName = this.FileName,
                                             HasBeenSaved = this.HasBeenSaved,
                                             MaxTime = this.MaxTime,
                                             MultiIdentifier = this.MultiIdentifier
                                         };

            // Each event is copied through its own Copy, so events are not shared with the source.
            this.GetThermalEvents().Apply(thermalEvent =>
                                        copy.AddThermalEvent(thermalEvent.Copy()));

            // add series data (this must be done last)
            CopySeries(TransientTraceType.Sources, copy);
            // Points go through SetTraceValue, so the copy gets its own lists and DataPoints and
            // rebuilds its name lists and MaxTime from the data. Each series keeps its point
            // order.
            CopySeries(TransientTraceType.FrontSkinPoints, copy);
            CopySeries(TransientTraceType.BackSkinPoints, copy);
            CopySeries(TransientTraceType.ThermalSensors, copy);
            CopySeries(TransientTraceType.ThermalSources, copy);
            CopySeries(TransientTraceType.Ambient, copy);
            return copy;

        }

        /// <summary>
        /// Replays every point of every series of one type into the target, using the series key as
        /// the trace name.
        /// </summary>
        private void CopySeries(TransientTraceType transientTraceType, ICalculatedResults copy)
        {
            var traceSeries = GetSeries(transientTraceType);
            traceSeries.Keys.Apply(key =>
            {
                List<IDataPoint> traceData = traceSeries[key];
                traceData.Apply(dataPoint =>
                    {
                        copy.SetTraceValue(transientTraceType, dataPoint.XValue, dataPoint.YValue, key);
                    });
            });
        }

        #region Private Helper Methods

        /// <summary>
        /// Counts only backslashes and removes leading characters until at most three remain. For
        /// example, C:\a\b\c\d has four, so characters are removed up to and including the first
        /// backslash, leaving a\b\c\d. Paths that use forward slashes are not shortened.
        /// </summary>
        private void SetName()
        {
            string nameDirectory = FolderPath ?? string.Empty;
            var nameSlashes = nameDirectory.Count(item => item == '\\');

            while (nameSlashes > 3)
            {
                nameDirectory = nameDirectory.Remove(0, 1);
                nameSlashes = nameDirectory.Count(item => item == '\\');
            }

            // With no folder set, Name is the file name alone.
            Name = Path.Combine(nameDirectory, Path.GetFileNameWithoutExtension(FileName) ?? FileName);
        }

        /// <summary>
        /// Adds each name once per type, in first-seen order. That order becomes the column order
        /// of the saved header. Ambient goes to the default case and is not recorded.
        /// </summary>
        private void SaveName(TransientTraceType traceType, string traceName)
        {
            switch (traceType)
            {
                case TransientTraceType.ThermalSensors:
                    if (!ThermalSensorsNames.Contains(traceName))
                    {
                        ThermalSensorsNames.Add(traceName);
                    }
                    break;
                case TransientTraceType.ThermalSources:
                    if (!ThermalSourceNames.Contains(traceName))
                    {
                        ThermalSourceNames.Add(traceName);
                    }
                    break;
                case TransientTraceType.FrontSkinPoints:
                    if (!FrontSkinPointNames.Contains(traceName))
                    {
                        FrontSkinPointNames.Add(traceName);
                    }
                    break;
                case TransientTraceType.BackSkinPoints:
                    if (!BackSkinPointNames.Contains(traceName))
                    {
                        BackSkinPointNames.Add(traceName);
                    }
                    break;
                case TransientTraceType.Sources:
                    if (!SourceNames.Contains(traceName))
                    {
                        SourceNames.Add(traceName);
                    }
                    break;
                default: break;
            }
        }

        private void SetMaxTime(double time)
        {
            if (time > MaxTime)
            {
                MaxTime = time;
            }
        }

        /// <summary>
        /// Every header token, including the separators, goes through StringUtils.CSVEncode before
        /// the tokens are joined with ", ". The characterization location is appended after that
        /// encoding step, so it is written as is. Each row then takes, for every time in Times, the
        /// point at the same position in every series. Row values within a section follow each
        /// dictionary's key order.
        /// </summary>
        private string CreateCsvResults()
        {
            var headerChunks = new List<string>()
                                   {
                                       "Time", SERIES_SEPARATOR, "Ambient", SERIES_SEPARATOR
                                   };

            headerChunks.AddRange(ThermalSensorsNames);
            headerChunks.Add(SERIES_SEPARATOR);
            headerChunks.AddRange(ThermalSourceNames);
            headerChunks.Add(SERIES_SEPARATOR);
            headerChunks.AddRange(FrontSkinPointNames);
            headerChunks.Add(SERIES_SEPARATOR);
            headerChunks.AddRange(BackSkinPointNames);
            headerChunks.Add(SERIES_SEPARATOR);
            headerChunks.AddRange(SourceNames);
            headerChunks.Add(SERIES_SEPARATOR);
            headerChunks.Add("Thermal Events");

            for (var index = 0; index < headerChunks.Count; index++)
            {
                headerChunks[index] = StringUtils.CSVEncode(headerChunks[index]);
            }
            
            if (CharacterizationFileUsed != null)
            {
                headerChunks.Add(SERIES_SEPARATOR);
                headerChunks.Add(CharacterizationFileUsed.Location);
            }

            StringBuilder csv = new StringBuilder();
            csv.AppendLine(headerChunks.ToDelimited(", "));

            int timeIndex = 0;
            Times.Apply(time =>
            {
                // Numbers are written with the invariant culture so the decimal mark is a period.
                // A comma decimal mark would be split by the comma delimiter on reading.
                List<string> resultChunks = new List<string> { time.ToString(CultureInfo.InvariantCulture), SERIES_SEPARATOR };
                resultChunks.Add(GetTimeValue(TransientTraceType.Ambient, timeIndex).ToString(CultureInfo.InvariantCulture));
                resultChunks.Add(SERIES_SEPARATOR);
                resultChunks.AddRange(GetTimeValues(TransientTraceType.ThermalSensors, timeIndex));
                resultChunks.Add(SERIES_SEPARATOR);
                resultChunks.AddRange(GetTimeValues(TransientTraceType.ThermalSources, timeIndex));
                resultChunks.Add(SERIES_SEPARATOR);
                resultChunks.AddRange(GetTimeValues(TransientTraceType.FrontSkinPoints, timeIndex));
                resultChunks.Add(SERIES_SEPARATOR);
                resultChunks.AddRange(GetTimeValues(TransientTraceType.BackSkinPoints, timeIndex));
                resultChunks.Add(SERIES_SEPARATOR);
                resultChunks.AddRange(GetTimeValues(TransientTraceType.Sources, timeIndex));
                resultChunks.Add(SERIES_SEPARATOR);

                // A difference below double.Epsilon means only an exact match. When several events
                // share a time, only the first is written.
                var thermalEvent = _thermalEvents.FirstOrDefault(item => Math.Abs(item.Time - time) < double.Epsilon);
                resultChunks.Add(thermalEvent != null ? thermalEvent.ToCellFormat() : string.Empty);

                csv.AppendLine(resultChunks.ToDelimited(", "));

                timeIndex++;
            });

            return csv.ToString();
        }

        /// <summary>
        /// Returns 0 for a null name, an unknown series, or a null point. A timeIndex beyond the
        /// series length throws ArgumentOutOfRangeException from the list indexer.
        /// </summary>
        private double GetTimeValue(TransientTraceType traceType, int timeIndex, string traceName = null)
        {
            if (traceType == TransientTraceType.Ambient)
            {
                traceName = TransientTraceType.Ambient.ToString();
            }

            if (traceName == null)
            {
                return 0;
            }

            double value = 0;

            if (_data[traceType].Keys.Contains(traceName))
            {
                var dataCopy = _data[traceType][traceName][timeIndex];
                if (dataCopy != null)
                {
                    value = dataCopy.YValue;
                }
            }

            return value;
        }

        /// <summary>
        /// Produces one invariant-culture string per series of the type, in dictionary key order,
        /// and writes 0 for a series whose list is null.
        /// </summary>
        private IEnumerable<string> GetTimeValues(TransientTraceType traceType, int timeIndex)
        {
            var seriesCollection = _data[traceType];
            var seriesValues = new List<string>();

            seriesCollection.Keys.Apply(key =>
            {
                double value = 0;
                List<IDataPoint> data = seriesCollection[key];
                if (data != null)
                {
                    value = GetTimeValue(traceType, timeIndex, key);
                }
                seriesValues.Add(value.ToString(CultureInfo.InvariantCulture));
            });

            return seriesValues;
        }

        /// <summary>
        /// The file name without its extension must split on '_' into exactly three parts,
        /// otherwise the current time is returned. In the second part dashes become slashes, and in
        /// the third dots become colons; the two are joined with a space and parsed exactly with
        /// the format and culture. Because the TryParseExact result is ignored, a failed parse
        /// returns default(DateTime), which is DateTime.MinValue.
        /// </summary>
        private DateTime ExtractTimeStamp(string filename, string format = "MM/dd/yyyy HH:mm:ss", string culture = "he-IL")
        {
            List<string> fileSegments = Path.GetFileNameWithoutExtension(filename).SplitOn('_', true).ToList();

            if (fileSegments.Count != 3)
            {
                return DateTime.Now;
            }

            DateTime completedAt;

            var dateString = fileSegments[1].Replace('-', '/');
            var timeString = fileSegments[2].Replace('.', ':');

            var combinedString = dateString + " " + timeString;

            CultureInfo c = new CultureInfo(culture);

            DateTime.TryParseExact(combinedString, format, c, DateTimeStyles.None, out completedAt);

            return completedAt;
        }

        #endregion
    }
}
