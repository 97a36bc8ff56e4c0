/*
 * Holds the inputs of a power envelope run (the baseline and workload use-case segments, the sweep
 * definition, the ambient temperature and the sensor thresholds) and stores them as XML. Loading
 * goes through FromXml, which calls UpdateReferences after deserializing so that both segments are
 * linked again to the use cases and thermal source names of the given characterization.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Models.PowerProfile;

namespace Intel.NORLAVEX.TTC.Models.PowerEnvelope
{
    public class PowerEnvelopeSettings
    {
        public PowerProfileSegment BaselineUseCase { get; set; }

        public PowerProfileSegment WorkloadUseCase { get; set; }

        public string SweepSource { get; set; }

        public double SweepLowerLimit { get; set; }

        public double SweepUpperLimit { get; set; }

        public int SweepStepCount { get; set; }
        
        public bool SaveSweepRuns { get; set; }

        public double AmbientTemperature { get; set; }

        public List<PowerEnvelopeSensorInformation> Thresholds { get; set; }

        /// <summary>
        /// The defaults of 20 sweep steps and an ambient temperature of 25 apply to new objects and
        /// to any value the XML leaves out.
        /// </summary>
        public PowerEnvelopeSettings()
        {
            SweepStepCount = 20;
            AmbientTemperature = 25;
            BaselineUseCase = new PowerProfileSegment();
            WorkloadUseCase = new PowerProfileSegment();
            Thresholds = new List<PowerEnvelopeSensorInformation>();
        }

        /// <summary>
        /// Treats baseline and then workload the same way: it resets the segment's sources to the
        /// characterization's thermal source names, then looks up its use case by the stored name.
        /// Returns false if either segment ends without a selected use case, but still processes
        /// both, since &amp;= does not short-circuit.
        /// </summary>
        public bool UpdateReferences(ITransientCharacterization cobj)
        {
            var allGood = true;

            foreach (var segment in new[] { BaselineUseCase, WorkloadUseCase })
            {
                segment.ResetSources(cobj.ThermalSourceNames);
                var useCases = cobj.GetPowerProfileUseCases();
                var useCase = useCases.FirstOrDefault(x => x.Name == segment.SelectedUseCaseName);
                segment.UpdateUseCase(useCase);

                allGood &= segment.SelectedUseCase != null;
            }

            return allGood;
        }
        
        public static PowerEnvelopeSettings FromXml(ITransientCharacterization cobj, string path)
        {
            using (StreamReader reader = new StreamReader(path))
            {
                var serializer = new XmlSerializer(typeof(PowerEnvelopeSettings));
                var settings = (PowerEnvelopeSettings)serializer.Deserialize(reader);
                settings.UpdateReferences(cobj);
                return settings;
            }
        }

        /// <summary>
        /// Replaces any existing file at path.
        /// </summary>
        public void ToXml(string path)
        {
            using (StreamWriter writer = new StreamWriter(path))
            {
                var serializer = new XmlSerializer(typeof(PowerEnvelopeSettings));
                serializer.Serialize(writer, this);
            }
        }
    }
}
