/*
 * Parses comma-separated power profile text into an IPowerProfile and stores it on a config file's
 * ModelInstance. The header line names the columns: first time, then ambient temperature, then
 * source names, with an optional last column named Comment that is dropped. Each later line
 * becomes one PowerProfileRow whose source values match the header names by position, and a line
 * with no values or a non-numeric value stops the parse with an exception naming that line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;

namespace Intel.NORLAVEX.TTC.Models.PowerProfile
{
    public static class PowerProfileFactory
    {
        public static IPowerProfile Create(string contents)
        {
            var profile = new PowerProfile();
            bool hasCommentColumn = false;

            // Empty text yields an empty profile with no rows rather than an error.
            if(contents.Length == 0)
            {
                return profile;
            }

            List<string> lines = contents.SplitOn('\n').ToList();
            List<string> sourceNames = lines.First().SplitOnComma().ToList();

            sourceNames.RemoveAt(0);	//Remove Time
            sourceNames.RemoveAt(0);	//Remove Ambient

            if(sourceNames[sourceNames.Count - 1].Equals("Comment"))
            {
                hasCommentColumn = true;
                sourceNames.RemoveAt(sourceNames.Count - 1);
            }

            lines.RemoveAt(0); //Remove Headers
            uint lineCount = 2;

            lines.Apply(line =>
                        {
                            var row = new PowerProfileRow();

                            // A row whose comment field is empty ends in a comma; appending a dot
                            // gives that field text, so the last split value is the comment
                            // placeholder that the next step removes.
                            if((hasCommentColumn) && (line[line.Length - 1] == ','))
                            {
                                line = line + ".";		//.'s are ignored when read in .. this is a hack, yay~.
                            }

                            List<string> lineValues = line.SplitOnComma().ToList();

                            if(hasCommentColumn && (lineValues.Count > 0))
                            {
                                lineValues.RemoveAt(lineValues.Count - 1);
                            }

                            if(lineValues.Count <= 0)
                            {
                                throw new Exception(string.Format("Unable to use selected Power Profile: Line {0} has no values.", lineCount));
                            }
                            // Every value, time and ambient included, is checked before any is
                            // converted, so a bad row adds nothing to the profile.
                            if(lineValues.Any(valueText => !valueText.IsNumeric()))
                            {
                                throw new Exception(string.Format("Unable to use selected Power Profile: Invalid non-numeric value found on line {0}.", lineCount));
                            }

                            row.Time = lineValues[0].ToDouble();
                            row.AmbientTemperature = lineValues[1].ToDouble();

                            lineValues.RemoveAt(0);	//Remove Time
                            lineValues.RemoveAt(0);	//Remove Ambient

                            int index = 0;
                            // Remaining values pair with header names by position: with headers
                            // CPU,GPU and values 5,7, CPU gets 5 and GPU gets 7.
                            lineValues.Apply(valueText =>
                                                {
                                                    double value = valueText.ToDouble();
                                                    row.AddSourceValue(sourceNames[index++], value);
                                                });

                            profile.AddRow(row);
                            lineCount++;
                        });

            return profile;
        }

        /// <summary>
        /// Any load or parse failure is rethrown under one general message, with the original
        /// exception kept as the inner exception.
        /// </summary>
        public static void LoadModuleInstance(ConfigFile selectedPowerProfile)
        {
            try
            {
                selectedPowerProfile.ModelInstance = Create(selectedPowerProfile.LoadContents());
            }
            catch(Exception ex)
            {
                throw new Exception("Error loading selected Power Profile", ex);
            }
        }
    }

}
