using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;

namespace Intel.NORLAVEX.TTC.Models.PowerProfile
{
    /// <summary>
    /// An editable power profile: a list of use case segments for one characterization, saved as
    /// XML and exported to the runnable time series at one row per second.
    /// </summary>
    public class PowerProfileDefinition : IPowerProfileDefinition, IXmlSerializable
    {
        public PowerProfileDefinition()
        {
            PowerProfileSegments = new List<IPowerProfileSegment>();
        }

        public List<IPowerProfileSegment> PowerProfileSegments { get; set; }

        public string SelectedCharacterizationName { get; set; }

        public IEnumerable<string> SourceNames
        {
            get { return PowerProfileSegments.Where(seg => seg.PowerProfileSources != null).SelectMany(seg => seg.PowerProfileSources.Select(src => src.Name)).Distinct(); }
        }

        /// <summary>
        /// Reads a saved definition and relinks each segment to the characterization's sources and
        /// use cases, as the power envelope settings do.
        /// </summary>
        public static PowerProfileDefinition Load(string path, ITransientCharacterization characterization)
        {
            var definition = SerializationUtilities.XmlDeserialize<PowerProfileDefinition>(File.ReadAllText(path));
            var useCases = characterization.GetPowerProfileUseCases();

            foreach (PowerProfileSegment segment in definition.PowerProfileSegments)
            {
                segment.ResetSources(characterization.ThermalSourceNames);
                segment.UpdateUseCase(useCases.FirstOrDefault(x => x.Name == segment.SelectedUseCaseName));
            }

            return definition;
        }

        /// <summary>
        /// Each second of a segment is one row whose power applies over the second that ends at
        /// its time; row 0 repeats the first row's values at time 0. A duty cycle segment repeats
        /// HighDuration seconds at the high values and LowDuration seconds at the low values.
        /// </summary>
        public IPowerProfile Export()
        {
            var rows = new List<IPowerProfileRow>();
            var time = 0;

            foreach (var segment in PowerProfileSegments)
            {
                if (segment.IsDutyCycle)
                {
                    for (var cycle = 0; cycle < (segment.DutyCycleCount ?? 0); cycle++)
                    {
                        for (var i = 0; i < (segment.HighDuration ?? 0); i++)
                            rows.Add(MakeRow(segment, ++time, src => src.SelectedHighValue));
                        for (var i = 0; i < (segment.LowDuration ?? 0); i++)
                            rows.Add(MakeRow(segment, ++time, src => src.SelectedLowValue));
                    }
                }
                else
                {
                    for (var i = 0; i < (segment.Duration ?? 0); i++)
                        rows.Add(MakeRow(segment, ++time, src => src.SelectedValue));
                }
            }

            var profile = new PowerProfile();
            if (rows.Count > 0)
            {
                var first = rows[0].Copy();
                first.Time = 0;
                profile.AddRow(first);
            }
            rows.ForEach(profile.AddRow);
            return profile;
        }

        /// <summary>
        /// Writes the exported profile in the format PowerProfileFactory reads, with one column per
        /// thermal source of the characterization.
        /// </summary>
        public void ExportToCsv(string filePath, ITransientCharacterization characterization)
        {
            var profile = Export();
            var sources = characterization.ThermalSourceNames;
            var lines = new List<string> { string.Join(",", new[] { "Time", "Ambient" }.Concat(sources)) };

            for (var i = 0; i < profile.RowsCount; i++)
            {
                var row = profile.GetRow(i);
                var values = new[] { row.Time, row.AmbientTemperature }.Concat(sources.Select(source => row.GetSourceValue(source) ?? 0));
                lines.Add(string.Join(",", values.Select(value => value.ToString(CultureInfo.InvariantCulture))));
            }

            // No line break after the last row: the reader takes an empty line as a row without values.
            File.WriteAllText(filePath, string.Join("\n", lines));
        }

        public string ToXml()
        {
            return SerializationUtilities.XmlSerialize<PowerProfileDefinition>(this);
        }

        public void Save(string filepath)
        {
            File.WriteAllText(filepath, ToXml(), Encoding.UTF8);
        }

        private static IPowerProfileRow MakeRow(IPowerProfileSegment segment, double time, System.Func<IPowerProfileSource, double?> value)
        {
            var row = new PowerProfileRow { Time = time, AmbientTemperature = segment.Ambient };
            if (segment.PowerProfileSources != null)
            {
                segment.PowerProfileSources.ForEach(src => row.AddSourceValue(src.Name, value(src) ?? 0));
            }
            return row;
        }

        #region XmlSerializable Implementation
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            XElement element = XNode.ReadFrom(reader) as XElement;

            XElement nameElement = element.Element("SelectedCharacterizationName");
            SelectedCharacterizationName = nameElement != null ? nameElement.Value : null;

            var serializer = new XmlSerializer(typeof(PowerProfileSegment), new XmlRootAttribute("PowerProfileSegment"));
            XElement segmentsElement = element.Element("PowerProfileSegments");
            PowerProfileSegments = segmentsElement == null ? new List<IPowerProfileSegment>()
                : segmentsElement.Elements("PowerProfileSegment").Select(seg => (IPowerProfileSegment)serializer.Deserialize(seg.CreateReader())).ToList();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("SelectedCharacterizationName", SelectedCharacterizationName);
            writer.WriteStartElement("PowerProfileSegments");
            var serializer = new XmlSerializer(typeof(PowerProfileSegment), new XmlRootAttribute("PowerProfileSegment"));
            foreach (var segment in PowerProfileSegments)
            {
                serializer.Serialize(writer, segment);
            }
            writer.WriteEndElement();
        }
        #endregion
    }
}
