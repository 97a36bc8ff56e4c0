/*
 * Holds one zone's state transition and its sensor readings, and round-trips them through the text
 * form Name;;FromState;;ToState;;sensor::value!!sensor::value. ToCellFormat builds that string
 * from the properties and SensorValuesToString. The static FromCellFormat takes the zone strings
 * already split by ThermalEvent and parses each one through FromZoneText and
 * SensorValuesFromString. The time passed in is used only in the messages of the exceptions thrown
 * for malformed text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.TTC.Interfaces.Results;

namespace Intel.NORLAVEX.TTC.Models.Results
{
    public class ThermalEventZone : IThermalEventZone
    {
        /// <summary>
        /// Used only by ToString for display; the cell format keeps sensor values unrounded.
        /// </summary>
        private const int SENSOR_VALUE_NUMBER_DECIMAL_POINTS = 2;

        public string Name { get; set; }
        public string FromState { get; set; }
        public string ToState { get; set; }
        public Dictionary<string, double> SensorValues { get; set; }
        public string ToCellFormat()
        {
            var components = new List<string> {Name, FromState, ToState, SensorValuesToString()};
            var retVal = components.ToDelimited(";;");
            return retVal;
        }

        public IThermalEventZone Copy()
        {
            // The new dictionary holds its own entries, so the clone's sensor values can change
            // independently; SensorValues must not be null here.
            var clone = new ThermalEventZone { FromState = FromState, Name = Name, ToState = ToState, SensorValues = new Dictionary<string, double>(SensorValues) };
            return clone;
        }

        private string SensorValuesToString()
        {
            // Each entry becomes name::value, so CPU with 45.5 gives CPU::45.5, and the entries
            // are joined with '!!'.
            var values = SensorValues.Keys.Select(sensor => string.Format("{0}::{1}", sensor, SensorValues[sensor])).ToList();
            var retVal = values.ToDelimited("!!");
            return retVal; 
        }

        private static Dictionary<string, double> SensorValuesFromString(string sensorText, double time)
        {
            var sensors = new Dictionary<string, double>();
            // For example, 'CPU::45.5!!GPU::50' yields CPU = 45.5 and GPU = 50.
            var sensorValues = sensorText.SplitOn("!!", false);
            sensorValues.Apply(text =>
                                   {
                                       var nameAndValue = text.SplitOn("::", false);
                                       if (nameAndValue.Length != 2)
                                       {
                                           throw new Exception(string.Format("Invalid Thermal Event Zone Sensor information at time {0}", time));

                                       }
                                       if(!nameAndValue[1].IsNumeric())
                                       {
                                           throw new Exception(string.Format("Invalid Thermal Event Zone Sensor value at time {0}", time));
                                       }
                                       // Dictionary.Add throws if the same sensor name appears
                                       // twice in one zone.
                                       sensors.Add(nameAndValue[0], nameAndValue[1].ToDouble());
                                   });
            return sensors; 
        }

        private static ThermalEventZone FromZoneText(string zoneText, double time)
        {
            var components = zoneText.SplitOn(";;", false);
            // Name, FromState and ToState are required; a fourth component with sensor readings is
            // optional, and without it SensorValues is not assigned.
            if (components.Length < 3)
            {
                throw new Exception(string.Format("Invalid Thermal Event Zone information at time {0}", time));
            }
            var retVal = new ThermalEventZone
                        {
                            Name = components[0],
                            FromState = components[1],
                            ToState = components[2],
                        };
            if (components.Length >3 )
            {
                retVal.SensorValues = SensorValuesFromString(components[3], time);
            }
            return retVal;
        }

        public static List<IThermalEventZone> FromCellFormat(string[] cellContents, double time)
        {
            var zones = new List<IThermalEventZone>();
            // Zones keep the order of the input strings; the first malformed one throws and no
            // list is returned.
            cellContents.Apply(zoneText => zones.Add(FromZoneText(zoneText, time)));
            return zones;
        }

        public override string ToString()
        {
            var retVal = new StringBuilder();
            retVal.AppendFormat("Zone {0} transitioned from {1} to {2}", Name, FromState, ToState);
            retVal.AppendLine();
            retVal.AppendFormat("Zone {0} Sensor Values:", Name);
            SensorValues.Keys.Apply(sensor =>
                                        {
                                            retVal.AppendLine();
                                            // Only the displayed value is rounded to two places,
                                            // so 45.678 shows as 45.68.
                                            retVal.AppendFormat("   {0} = {1}", sensor, Math.Round(SensorValues[sensor], SENSOR_VALUE_NUMBER_DECIMAL_POINTS));
                                        });
            return retVal.ToString();
        }
    }
}
