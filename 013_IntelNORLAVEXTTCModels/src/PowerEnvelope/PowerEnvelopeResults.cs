/*
 * Collects the traces of a power envelope run, each a named list of (x, y) points tagged with an
 * envelope type and a transient type, together with the sweep settings and per-source parameters
 * that produced them. It writes everything to disk as XML and as a comma-delimited table. Callers
 * fill it through AddDataSet or SetTraceValue, which also keep the steady-state and
 * time-to-threshold name lists up to date, and describe the workload through SetParameterSegment.
 * Save serializes to XML and builds the CSV from DataSets and EnvelopeParameters; Load reverses
 * the XML step and restores the file location, which the XML does not hold. The CSV finds the
 * swept column through the "Sweep" marker that SetParameterSegment writes, so that method must run
 * after SweepSource is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.Common.Models;
using System.IO;
using System.Xml.Serialization;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;

namespace Intel.NORLAVEX.TTC.Models.PowerEnvelope
{
    public class PowerEnvelopeResults
    {
        /// <summary>
        /// Written as a field of its own in the header and in every row, so it forms a column of
        /// pipes. That column splits power, the time-to-threshold values, the SoC temperature and
        /// the per-source columns into groups.
        /// </summary>
        private const string SEPARATOR = "|";

        /// <summary>
        /// Holds the distinct names of SustainedOperationTemperature traces, kept by SaveName in
        /// first-seen order; TimeToThresholdNames does the same for TimeToThreshold traces, and
        /// other trace types enter neither list.
        /// </summary>
        public List<string> SteadyStateNames;
        public List<string> TimeToThresholdNames;

        // Settings used on the last run
        public string SweepSource;
        /// <summary>
        /// The sweep range and step count feed SetParameterSegment, which formats them into the
        /// swept parameter's raw value; for example, 1, 5 and 20 give "1-5 / 20".
        /// </summary>
        public double SweepLowerLimit;
       public double SweepUpperLimit;
        public int SweepStepCount;
        public double MaxSustainablePowerLevel;
        public double MaxSkinLimitedPowerLevel;
        public string BaselineUseCaseName;
        public string WorkloadUseCaseName;
        public List<EnvelopeParameter> EnvelopeParameters;

        /// <summary>
        /// Trace names should be unique, since DataSetByName, SetTraceValue and the lookups built
        /// on them only ever reach the first set with a given name.
        /// </summary>
        public List<PowerEnvelopeDataSet> DataSets;

        /// <summary>
        /// FolderPath and FileName are not stored in the XML; Load rebuilds them from the path it
        /// reads, and Save needs both to know where to write.
        /// </summary>
        [XmlIgnore]        
        public string FolderPath;
        [XmlIgnore]
        public string FileName;
       
        // This is a list of all the additional directories that need to be searched to look for the XML file
        [XmlIgnore]
        public List<string> SubDirectories;

        /// <summary>
        /// Names the CSV file that Save writes next to the XML. It is not kept in the XML, so Load
        /// leaves it unset, and it must be assigned before a loaded object is saved, or
        /// Path.Combine receives null.
        /// </summary>
        [XmlIgnore]
        public string csvFileName;

        /// <summary>
        /// Set by Save once the XML is written and again after the CSV, and set by Load.
        /// </summary>
        [XmlIgnore]
        public bool HasBeenSaved;

        [XmlIgnore]
        private ITransientCharacterization _characterization;
        /// <summary>
        /// Stores the characterization's path in the XML in place of the object itself; the
        /// Characterization setter and Save keep it current.
        /// </summary>
        public string CharacterizationFilePath;
        /// <summary>
        /// Creates every list empty, so a new object can take data sets, names and parameters at
        /// once; SubDirectories is not part of the XML and stays empty after Load.
        /// </summary>
        public PowerEnvelopeResults()
        {
            SteadyStateNames = new List<string>();
            TimeToThresholdNames = new List<string>();
            EnvelopeParameters = new List<EnvelopeParameter>();
            DataSets = new List<PowerEnvelopeDataSet>();
            SubDirectories = new List<string>();
        }

        [XmlIgnore]
        public ITransientCharacterization Characterization
        {
            get { return _characterization; }
            // Also sets CharacterizationFilePath from the object's Filename, or to an empty string
            // for null, so the path written to XML follows the object.
            set
            {
                _characterization = value;
                CharacterizationFilePath = value != null ? value.Filename : "";
            }
        }

        /// <summary>
        /// Writes the XML to FolderPath/FileName first and then the CSV to FolderPath/csvFileName,
        /// creating the folder if needed. A null FolderPath fails at once with ArgumentException.
        /// If the CSV step fails, the XML is already on disk and HasBeenSaved is already true.
        /// </summary>
        public void Save()
        {
            if (FolderPath == null)
                throw new ArgumentException("Unable to save results: target folder path not set.");

            // Refreshes the stored path before serializing, so the XML records the
            // characterization file name as it is now.
            if (this.Characterization != null)
                CharacterizationFilePath = this.Characterization.Filename;

            FileUtilities.EnsureDirectoryExists(FolderPath);

            var fullPath = Path.Combine(FolderPath, FileName);
            var xmlString = this.ToXml();
            File.WriteAllText(fullPath, xmlString);
            HasBeenSaved = true;

            // Save the CSV file

            fullPath = Path.Combine(FolderPath, csvFileName );
            // The CSV is rebuilt from the current data on every save, so it always matches the XML
            // written just before it.
            var csvString = CreateCsvPowerEnvelopeResults();
            File.WriteAllText(fullPath, csvString);

            HasBeenSaved = true;
        }

        /// <summary>
        /// Reads and deserializes the XML, marks the results as saved, and splits the path into
        /// FileName and FolderPath so a later Save writes back to the same file. csvFileName and
        /// Characterization stay unset.
        /// </summary>
        public static PowerEnvelopeResults Load(string filePath)
        {
            var xml = File.ReadAllText(filePath);
            var results = FromXml(xml);
            results.HasBeenSaved = true;
            results.FileName = Path.GetFileName(filePath);
            results.FolderPath = Path.GetDirectoryName(filePath);
            return results;
        }

        /// <summary>
        /// Throws unless at least one data set has type SustainedOperationTemperature; an empty
        /// DataSets list fails too, because All is true when there are no elements.
        /// </summary>
        public void VerifyData()
        {
            var steadyBad = DataSets.All(ds => ds.EnvelopeType != EnvelopeTraceType.SustainedOperationTemperature);
            if (steadyBad)
                throw new InvalidDataException("Could not find steady state trace data.");
        }
        /// <summary>
        /// Returns the first set whose TraceName equals the given name exactly, or null if no set
        /// does.
        /// </summary>
        public PowerEnvelopeDataSet DataSetByName(string traceName)
        {
            return DataSets.FirstOrDefault(ds => ds.TraceName == traceName);
        }

        /// <summary>
        /// Appends the set as it is, without checking for a name already present, and records its
        /// name if its type is steady-state or time-to-threshold.
        /// </summary>
        public void AddDataSet(PowerEnvelopeDataSet ds)
        {
            DataSets.Add(ds);
            SaveName(ds.EnvelopeType, ds.TraceName);
        }

        /// <summary>
        /// Appends one point to the trace with the given name, creating an empty set with the given
        /// types on first use. Later calls for the same name add to that set and keep the types
        /// from the first call. For example, two calls for "SoC" with x 1 and x 2 leave one set
        /// holding two points.
        /// </summary>
        public void SetTraceValue(EnvelopeTraceType traceType, TransientTraceType transientType, 
            double xValue, double yValue, string traceName)
        {
            if (DataSets.FirstOrDefault(set => set.TraceName == traceName) == null)
            {
                var newSet = new PowerEnvelopeDataSet
                {
                    TraceData = new List<DataPoint>(),
                    TraceName = traceName,
                    EnvelopeType = traceType,
                    TransientType = transientType
                };
                DataSets.Add(newSet);
            }

            // Looks the set up again, so the new case and the existing case both continue from
            // here with the set stored in DataSets.
            var ds = DataSetByName(traceName);            
            if (ds == null)
                throw new InvalidDataException(string.Format("Could not find trace data set '{0}'", traceName));
            
            var newPt = new DataPoint(xValue, yValue);
            ds.TraceData.Add(newPt);

            // Runs for every point, but SaveName adds the name only once.
            SaveName(traceType, traceName);
        }

        /// <summary>
        /// Returns the Y value of the first point of the named trace, or null when there is no such
        /// trace; a trace with no points makes the index throw.
        /// </summary>
        public double? GetFirstTraceValue(EnvelopeTraceType traceType, TransientTraceType transientType, string traceName)
        {
            var ds = DataSetByName(traceName);
            if (ds == null)
                return null;

            return ds.TraceData[0].YValue;
        }

        /// <summary>
        /// Returns the Y of the point whose X equals power, or null when the trace or the point is
        /// missing. The Double.Epsilon tolerance accepts only differences smaller than the smallest
        /// positive double, so in practice the X values must be equal. Where several points share
        /// that X, the first one wins.
        /// </summary>
        public double? GetTraceValue(string traceName, double power)
        {
            var ds = DataSetByName(traceName);
            if (ds == null)
                return null;

            var pt = ds.TraceData.FirstOrDefault(x => Math.Abs(x.XValue - power) < Double.Epsilon);
            if (pt == null)
                return null;

            return pt.YValue;
        }

        /// <summary>
        /// Rebuilds EnvelopeParameters with one entry per source of the workload segment, in source
        /// order. The source whose name matches SweepSource is marked "Sweep", with the range as
        /// its raw value. For every other source the edit mode decides: a user option gives its
        /// name and value, DutyCycle leaves both fields as a new EnvelopeParameter has them, and
        /// any other mode puts the selected value in both. Numbers get at most four decimals, so
        /// 2.123456 becomes "2.1235".
        /// </summary>
        public void SetParameterSegment(IPowerProfileSegment workloadSegment)
        {
            EnvelopeParameters.Clear();

            EnvelopeParameter tempParameter;

            foreach (var source in workloadSegment.PowerProfileSources)
            {
                tempParameter = new EnvelopeParameter {Name = source.Name};

                // If SweepSource has not been set, no source is marked here and the CSV gets no
                // swept column.
                if (source.Name == SweepSource)
                {
                    tempParameter.UserParameter = "Sweep";
                    tempParameter.RawValueParameter = string.Format("{0:0.####}-{1:0.####} / {2:0.####}",
                        SweepLowerLimit, SweepUpperLimit, SweepStepCount);
                }
                else switch (source.EditMode)
                {
                    case PowerProfileSourceEditMode.UserOptions:
                        tempParameter.UserParameter = source.SelectedUserOption.Name;
                        tempParameter.RawValueParameter = string.Format("{0:0.####}", source.SelectedUserOption.Value);
                        break;
                    case PowerProfileSourceEditMode.DutyCycle:
                        break;
                    default:
                        tempParameter.UserParameter = tempParameter.RawValueParameter =
                            string.Format("{0:0.####}", source.SelectedValue);
                        break;
                }

                EnvelopeParameters.Add(tempParameter);
            }
        }
       
        /// <summary>
        /// Builds one CSV row per distinct X value across all data sets, in order of first
        /// appearance. For each point, the row gets the Y value in the column chosen by the set's
        /// types, the swept source's column gets the X value, and every other known source gets its
        /// parameter value. The last column is the sum of the eighteen source columns.
        /// </summary>
        public string CreateCsvPowerEnvelopeResults()
        {
            double totalPower = 0;
            CSVLine tempLine = new CSVLine();
            int j, k, l,p, q;
            int i = 0;
            // Stays empty when no parameter is marked "Sweep". In that case the switch below sets
            // no column, and every known source is filled from its parameter.
            string sourceString = "";

            var csvPowerEnvelopeLines = new List<CSVLine>();

            //Set the source string to the sweep source string 
            for (i = 0; i < EnvelopeParameters.Count; i++)
            {
                // Parameters with a null UserParameter are skipped. With several "Sweep" entries
                // the last one wins.
                if (EnvelopeParameters[i].UserParameter != null && EnvelopeParameters[i].UserParameter.ToString() == "Sweep")
                {
                    sourceString = EnvelopeParameters[i].Name.ToString();
                }
            }


            // Rows are matched on exact equality of X, so traces must share their X values for
            // their Y values to land on the same row. For example, X 1.0 in a temperature trace
            // and X 1.0 in a time trace fill one row, while 1.0 and 1.0000001 make two rows.
            for (j = 0; j < DataSets.Count; j++)
            {
                for (k = 0; k < DataSets[j].TraceData.Count; k++)
                {
                    //Try to find the X value in the csvPowerEnvelopeLines List object
                    for (l = 0; l < csvPowerEnvelopeLines.Count; l++)
                    {
                        if(DataSets[j].TraceData[k].XValue == csvPowerEnvelopeLines[l].Power)
                        {
                            break;
                        }
                    }

                    //If you can't find the X value in the csvPowerEnvelopeLines List object create a new entry 
                    if (l == csvPowerEnvelopeLines.Count)
                    {
                        // The new row is appended at index l, which equals the old count, so the
                        // indexing below reaches it.
                        csvPowerEnvelopeLines.Add(new CSVLine());
                        csvPowerEnvelopeLines[l].Power = DataSets[j].TraceData[k].XValue;
                        // Puts the X value into the swept source's column, so that column equals
                        // Power. A source name missing from this list sets no column, and names
                        // must match the parameter names character for character.
                        switch (sourceString)
                        {
                            case "Backlight":
                                csvPowerEnvelopeLines[l].Backlight = DataSets[j].TraceData[k].XValue;
                                break;
                            case "Battery":
                                csvPowerEnvelopeLines[l].Battery = DataSets[j].TraceData[k].XValue;
                                break;
                            case "Main Cam":
                                csvPowerEnvelopeLines[l].MainCam = DataSets[j].TraceData[k].XValue;
                                break;
                            case "Charger":
                                csvPowerEnvelopeLines[l].Charger = DataSets[j].TraceData[k].XValue;
                                break;
                            case "CWS":
                                csvPowerEnvelopeLines[l].CWS = DataSets[j].TraceData[k].XValue;
                                break;
                            case "Face Cam":
                                csvPowerEnvelopeLines[l].FaceCam = DataSets[j].TraceData[k].XValue;
                                break;
                            case "Display Dr":
                                csvPowerEnvelopeLines[l].DisplayDr = DataSets[j].TraceData[k].XValue;
                                break;
                            case "MEM":
                                csvPowerEnvelopeLines[l].MEM = DataSets[j].TraceData[k].XValue;
                                break;
                            case "modem PA DCDC":
                                csvPowerEnvelopeLines[l].modemPADCDC = DataSets[j].TraceData[k].XValue;
                                break;
                            case "modemBB PMU":
                                 csvPowerEnvelopeLines[l].modemBBPMU = DataSets[j].TraceData[k].XValue;
                                break;
                            case "modemBB":
                                csvPowerEnvelopeLines[l].modemBB = DataSets[j].TraceData[k].XValue;
                                break;
                            case "modemPA":
                                csvPowerEnvelopeLines[l].modemPA = DataSets[j].TraceData[k].XValue;
                                break;
                            case "modemRF":
                                csvPowerEnvelopeLines[l].modemRF = DataSets[j].TraceData[k].XValue;
                                break;
                            case "PCB":
                                csvPowerEnvelopeLines[l].PCB = DataSets[j].TraceData[k].XValue;
                                break;
                            case "PMIC":
                                csvPowerEnvelopeLines[l].PMIC = DataSets[j].TraceData[k].XValue;
                                break;
                            case "TNG CPU":
                                csvPowerEnvelopeLines[l].TNGCPU = DataSets[j].TraceData[k].XValue;
                                break;
                            case "TNG GPU":
                                csvPowerEnvelopeLines[l].TNGGPU= DataSets[j].TraceData[k].XValue;
                                break;
                            case "TNG uniform":
                                csvPowerEnvelopeLines[l].TNGuniform = DataSets[j].TraceData[k].XValue;
                                break;
                         }
                    }


                    // Set the Y values.
                    if (DataSets[j].EnvelopeType.ToString() == "SustainedOperationTemperature" || DataSets[j].EnvelopeType.ToString() == "ThresholdOperationTemperature")
                    {
                        if (DataSets[j].TransientType.ToString() == "ThermalSensors")
                        {
                            csvPowerEnvelopeLines[l].SoCTemperature = DataSets[j].TraceData[k].YValue;
                        }
                    }

                    // TimeToThreshold traces go to one of three time columns depending on
                    // transient type; any other combination of types writes no Y value for this
                    // point.
                    if (DataSets[j].EnvelopeType.ToString() == "TimeToThreshold" && DataSets[j].TransientType.ToString() == "BackSkinPoints")
                    {
                        csvPowerEnvelopeLines[l].BackSkinPoints = DataSets[j].TraceData[k].YValue;
                    }

                    if (DataSets[j].EnvelopeType.ToString() == "TimeToThreshold" && DataSets[j].TransientType.ToString() == "FrontSkinPoints")
                    {
                        csvPowerEnvelopeLines[l].FrontSkinPoints = DataSets[j].TraceData[k].YValue;
                    }

                    if (DataSets[j].EnvelopeType.ToString() == "TimeToThreshold" && DataSets[j].TransientType.ToString() == "ThermalSensors")
                    {
                        csvPowerEnvelopeLines[l].SoCTime = DataSets[j].TraceData[k].YValue;
                    }

                    // Fill the rest of the parameter values.
                    for (p = 0; p < EnvelopeParameters.Count; p++)
                    {
                        if (EnvelopeParameters[p].Name.ToString() == "Backlight" && EnvelopeParameters[p].Name.ToString() != sourceString)
                        {
                            csvPowerEnvelopeLines[l].Backlight = EnvelopeParameters[p].RawValueParameter.ToDouble();
                        }

                        if (EnvelopeParameters[p].Name.ToString() == "Battery" && EnvelopeParameters[p].Name.ToString() != sourceString)
                        {
                            csvPowerEnvelopeLines[l].Battery = EnvelopeParameters[p].RawValueParameter.ToDouble();
                        }

                        if (EnvelopeParameters[p].Name.ToString() == "Main Cam" && EnvelopeParameters[p].Name.ToString() != sourceString)
                        {
                            csvPowerEnvelopeLines[l].MainCam = EnvelopeParameters[p].RawValueParameter.ToDouble();
                        }

                        if (EnvelopeParameters[p].Name.ToString() == "Charger" && EnvelopeParameters[p].Name.ToString() != sourceString)
                        {
                            csvPowerEnvelopeLines[l].Charger = EnvelopeParameters[p].RawValueParameter.ToDouble();
                        }

                        if (EnvelopeParameters[p].Name.ToString() == "CWS" && EnvelopeParameters[p].Name.ToString() != sourceString)
                        {
                            csvPowerEnvelopeLines[l].CWS = EnvelopeParameters[p].RawValueParameter.ToDouble();
                        }

                        if (EnvelopeParameters[p].Name.ToString() == "Face Cam" && EnvelopeParameters[p].Name.ToString() != sourceString)
                        {
                            csvPowerEnvelopeLines[l].FaceCam = EnvelopeParameters[p].RawValueParameter.ToDouble();
                        }

                        if (EnvelopeParameters[p].Name.ToString() == "Display Dr" && EnvelopeParameters[p].Name.ToString() != sourceString)
                        {
                            csvPowerEnvelopeLines[l].DisplayDr = EnvelopeParameters[p].RawValueParameter.ToDouble();
                        }

                        if (EnvelopeParameters[p].Name.ToString() == "MEM" && EnvelopeParameters[p].Name.ToString() != sourceString)
                        {
                            csvPowerEnvelopeLines[l].MEM = EnvelopeParameters[p].RawValueParameter.ToDouble();
                        }

                        // These names are compared with spaces, as in the sweep source switch
                        // above.
                        if (EnvelopeParameters[p].Name.ToString() == "modem PA DCDC" && EnvelopeParameters[p].Name.ToString() != sourceString)
                        {
                            csvPowerEnvelopeLines[l].modemPADCDC = EnvelopeParameters[p].RawValueParameter.ToDouble();
                        }

                        if (EnvelopeParameters[p].Name.ToString() == "modemBB PMU" && EnvelopeParameters[p].Name.ToString() != sourceString)
                        {
                            csvPowerEnvelopeLines[l].modemBBPMU = EnvelopeParameters[p].RawValueParameter.ToDouble();
                        }

                        if (EnvelopeParameters[p].Name.ToString() == "modemBB" && EnvelopeParameters[p].Name.ToString() != sourceString)
                        {
                            csvPowerEnvelopeLines[l].modemBB = EnvelopeParameters[p].RawValueParameter.ToDouble();
                        }

                        if (EnvelopeParameters[p].Name.ToString() == "modemPA" && EnvelopeParameters[p].Name.ToString() != sourceString)
                        {
                            csvPowerEnvelopeLines[l].modemPA = EnvelopeParameters[p].RawValueParameter.ToDouble();
                        }

                        if (EnvelopeParameters[p].Name.ToString() == "modemRF" && EnvelopeParameters[p].Name.ToString() != sourceString)
                        {
                            csvPowerEnvelopeLines[l].modemRF = EnvelopeParameters[p].RawValueParameter.ToDouble();
                        }

                        if (EnvelopeParameters[p].Name.ToString() == "PCB" && EnvelopeParameters[p].Name.ToString() != sourceString)
                        {
                            csvPowerEnvelopeLines[l].PCB = EnvelopeParameters[p].RawValueParameter.ToDouble();
                        }

                        if (EnvelopeParameters[p].Name.ToString() == "PMIC" && EnvelopeParameters[p].Name.ToString() != sourceString)
                        {
                            csvPowerEnvelopeLines[l].PMIC = EnvelopeParameters[p].RawValueParameter.ToDouble();
                        }

                        if (EnvelopeParameters[p].Name.ToString() == "TNG CPU" && EnvelopeParameters[p].Name.ToString() != sourceString)
                        {
                            csvPowerEnvelopeLines[l].TNGCPU = EnvelopeParameters[p].RawValueParameter.ToDouble();
                        }

                        if (EnvelopeParameters[p].Name.ToString() == "TNG GPU" && EnvelopeParameters[p].Name.ToString() != sourceString)
                        {
                            csvPowerEnvelopeLines[l].TNGGPU = EnvelopeParameters[p].RawValueParameter.ToDouble();
                        }

                        if (EnvelopeParameters[p].Name.ToString() == "TNG uniform" && EnvelopeParameters[p].Name.ToString() != sourceString)
                        {
                            csvPowerEnvelopeLines[l].TNGuniform = EnvelopeParameters[p].RawValueParameter.ToDouble();
                        }

                    }
                }
            }

        // Build the string for the CSV file
        var headerData = new List<string>
            {
                "Power",
                SEPARATOR,
                "BackSkinPoints",
                "FrontSkinPoints",
                "SoC_Time",
                SEPARATOR,
                "SoC_Temperature",
                SEPARATOR,
                "Backlight",
                "Battery",
                "Main Cam",
                "Charger",
                "CWS",
                "Face Cam",
                "Display Dr",
                "MEM",
                "modem PA DCDC",
                "modemBB PMU",
                "modemBB",
                "modemPA",
                "modemRF",
                "PCB",
                "PMIC",
                "TNG CPU",
                "TNG GPU",
                "TNG uniform",
                "Total power"
            };

            // Add first line (name of all of the fields)
            var csvPowerEnvelopeResults = new StringBuilder();
            // The header and row lists must keep the same order and count, because columns are
            // matched only by position.
            csvPowerEnvelopeResults.AppendLine(headerData.ToDelimited(", "));

            // Rows come out in the order they were created, which is the order in which X values
            // first appear in DataSets, not sorted by power.
            for (q = 0; q < csvPowerEnvelopeLines.Count; q++)
            {
                // Adds the eighteen source columns, not the Power column. For example, with
                // Backlight swept at 2, Battery at 0.5 and every other source column at zero, the
                // total is 2.5.
                totalPower = csvPowerEnvelopeLines[q].Backlight + csvPowerEnvelopeLines[q].Battery +
                   csvPowerEnvelopeLines[q].MainCam + csvPowerEnvelopeLines[q].Charger +
                   csvPowerEnvelopeLines[q].CWS + csvPowerEnvelopeLines[q].FaceCam +
                   csvPowerEnvelopeLines[q].DisplayDr + csvPowerEnvelopeLines[q].MEM +
                   csvPowerEnvelopeLines[q].modemPADCDC + csvPowerEnvelopeLines[q].modemBBPMU +
                   csvPowerEnvelopeLines[q].modemBB + csvPowerEnvelopeLines[q].modemPA +
                   csvPowerEnvelopeLines[q].modemRF + csvPowerEnvelopeLines[q].PCB +
                   csvPowerEnvelopeLines[q].PMIC + csvPowerEnvelopeLines[q].TNGCPU +
                   csvPowerEnvelopeLines[q].TNGGPU + csvPowerEnvelopeLines[q].TNGuniform;


                // double.ToString uses the current culture, so the decimal separator in the file
                // follows it.
                var currentRowData = new List<string>
                    {
                        csvPowerEnvelopeLines[q].Power.ToString(),
                        SEPARATOR,
                        csvPowerEnvelopeLines[q].BackSkinPoints.ToString(),
                        csvPowerEnvelopeLines[q].FrontSkinPoints.ToString(),
                        csvPowerEnvelopeLines[q].SoCTime.ToString(),
                        SEPARATOR,
                        csvPowerEnvelopeLines[q].SoCTemperature.ToString(),
                        SEPARATOR,
                        csvPowerEnvelopeLines[q].Backlight.ToString(),
                        csvPowerEnvelopeLines[q].Battery.ToString(),
                        csvPowerEnvelopeLines[q].MainCam.ToString(),
                        csvPowerEnvelopeLines[q].Charger.ToString(),
                        csvPowerEnvelopeLines[q].CWS.ToString(),
                        csvPowerEnvelopeLines[q].FaceCam.ToString(),
                        csvPowerEnvelopeLines[q].DisplayDr.ToString(),
                        csvPowerEnvelopeLines[q].MEM.ToString(),
                        csvPowerEnvelopeLines[q].modemPADCDC.ToString(),
                        csvPowerEnvelopeLines[q].modemBBPMU.ToString(),
                        csvPowerEnvelopeLines[q].modemBB.ToString(),
                        csvPowerEnvelopeLines[q].modemPA.ToString(),
                        csvPowerEnvelopeLines[q].modemRF.ToString(),
                        csvPowerEnvelopeLines[q].PCB.ToString(),
                        csvPowerEnvelopeLines[q].PMIC.ToString(),
                        csvPowerEnvelopeLines[q].TNGCPU.ToString(),
                        csvPowerEnvelopeLines[q].TNGGPU.ToString(),
                        csvPowerEnvelopeLines[q].TNGuniform.ToString(),
                        totalPower.ToString()
                    };

                csvPowerEnvelopeResults.AppendLine(currentRowData.ToDelimited(", "));
            }

            return csvPowerEnvelopeResults.ToString();
        }

        /// <summary>
        /// Adds the name to the list matching its type unless the name is already there, so the
        /// lists stay free of duplicates even though SetTraceValue calls this for every point.
        /// </summary>
        private void SaveName(EnvelopeTraceType traceType, string traceName)
        {
            if (traceType == EnvelopeTraceType.SustainedOperationTemperature)
            {
                if (!SteadyStateNames.Contains(traceName))
                    SteadyStateNames.Add(traceName);
            }
            if (traceType == EnvelopeTraceType.TimeToThreshold)
            {
                if (!TimeToThresholdNames.Contains(traceName))
                    TimeToThresholdNames.Add(traceName);
            }
        }
        /// <summary>
        /// Save and Load go through this pair; FromXml returns an object whose ignored members are
        /// unset, and Load then fills in the location.
        /// </summary>
        public string ToXml()
        {
            return SerializationUtilities.XmlSerialize(this);
        }

        public static PowerEnvelopeResults FromXml(string xml)
        {
            return SerializationUtilities.XmlDeserialize<PowerEnvelopeResults>(xml);
        }

    }
}
