/*
 * Represents one thermal event at a point in time as a list of zone transitions. It converts the
 * event to and from a single text cell in which each zone's own text is separated by ':~'.
 * ThermalEventZone does the per-zone encoding and parsing, so this class only joins or splits at
 * the zone level and passes the time down.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.TTC.Interfaces.Results;

namespace Intel.NORLAVEX.TTC.Models.Results
{
    public class ThermalEvent : IThermalEvent
    {
        public double Time { get; set; }
        public List<IThermalEventZone> Zones { get; set; }

        public string ToCellFormat()
        {
            // Zones must be set, and each zone contributes its own ';;'-separated text.
            var zones = Zones.Select(zone => zone.ToCellFormat()).ToList();
            var retVal = zones.ToDelimited(":~");
            return retVal;
        }

        public IThermalEvent Copy()
        {
            // Deep copy: each zone is copied through its own Copy, so changing the clone's zones
            // leaves this event untouched.
            var clone = new ThermalEvent
                            {
                                Time = Time, 
                                Zones = Zones.Select(item=>item.Copy()).ToList()
                            };
            return clone;
        }

        public static ThermalEvent FromCellFormat(string cellContents, double time)
        {
            // Returns null rather than an event for an empty cell or one that yields no zone text;
            // malformed zone text throws from ThermalEventZone instead.
            if (cellContents.IsEmpty())
            {
                return null;
            }
            var zonesText = cellContents.SplitOn(":~", true);
            if (zonesText.Length == 0)
            {
                return null;
            }
            var retVal = new ThermalEvent
                            {
                                Time = time,
                                Zones = ThermalEventZone.FromCellFormat(zonesText, time)
                            };
            return retVal;
        }

        public override string ToString()
        {
            var retVal = new StringBuilder();
            retVal.AppendFormat("Time: {0}", Time);
            Zones.Apply(zone =>
                            {
                                retVal.AppendLine();
                                retVal.Append(zone.ToString());
                            });
            return retVal.ToString();
        }
    }
}
