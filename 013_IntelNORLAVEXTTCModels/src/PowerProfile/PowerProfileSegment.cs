/*
 * Models one power profile segment: duration, duty-cycle timings, ambient temperature, comment,
 * chosen use case and per-source settings, with a change notification each time a value actually
 * changes. Choosing a use case also sets IsDutyCycle and SelectedUseCaseName, and only that name
 * goes to XML. ResetSources rebuilds the source list from names while keeping matching sources,
 * and UpdateUseCase then refreshes options for sources in UserOptions mode. ReadXml and WriteXml
 * map each property to a child element of the same name, with each source written as a Source
 * element.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using CommonModels = Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;

namespace Intel.NORLAVEX.TTC.Models.PowerProfile
{


	public class PowerProfileSegment : CommonModels.ObservableObject, IPowerProfileSegment, IXmlSerializable
	{
        private int? _duration;
        private bool _isDutyCycle;
        private int? _dutyCycleCount;
        private int? _highDuration;
        private int? _lowDuration;
        private IPowerProfileUseCase _selectedUseCase;
        private double _ambient = 25.0;
        private string _comment = "";
        private List<IPowerProfileSource> _powerProfileSources;
        /// <summary>
        /// Shared by WriteXml and ReadXml; the Source root name it writes is the element name
        /// ReadXml looks for under Sources.
        /// </summary>
        private static readonly XmlSerializer SourceSerializer = new XmlSerializer(typeof(PowerProfileSource), new XmlRootAttribute("Source"));



        public int? Duration
        {
            get { return _duration; }
            set 
            {
                if (_duration != value)
                {
                    _duration = value;
                    NotifyPropertyChanged("Duration");
                }
            }
        }


        public bool IsDutyCycle
        {
            get { return _isDutyCycle; }
            set 
            {
                if (_isDutyCycle != value)
                {
                    _isDutyCycle = value;
                    NotifyPropertyChanged("IsDutyCycle");
                }
            }
        }


        public int? DutyCycleCount
        {
            get { return _dutyCycleCount; }
            set 
            {
                if (_dutyCycleCount != value)
                {
                    _dutyCycleCount = value;
                    NotifyPropertyChanged("DutyCycleCount");
                }
            }
        }


        public int? HighDuration
        {
            get { return _highDuration; }
            set 
            {
                if (_highDuration != value)
                {
                    _highDuration = value;
                    NotifyPropertyChanged("HighDuration");
                }
            }
        }


        public int? LowDuration
        {
            get { return _lowDuration; }
            set
            {
                if (_lowDuration != value)
                {
                    _lowDuration = value;
                    NotifyPropertyChanged("LowDuration");
                }
            }
        }


        [XmlIgnore]
        public int? PreviousHighDuration { get; set; }
        [XmlIgnore]
        public int? PreviousLowDuration { get; set; }


        [Required(ErrorMessage = "Use Case is required")]
        [XmlIgnore]
        public IPowerProfileUseCase SelectedUseCase
        {
            get { return _selectedUseCase; }
            set
            {
                if(_selectedUseCase != value)
                {
                    _selectedUseCase = value;
                    NotifyPropertyChanged("SelectedUseCase");
                    //Doesn't matter if set to null
                    IsDutyCycle = ((_selectedUseCase != null) && _selectedUseCase.IsDutyCycle) ? true : false;
                    // The name follows the use case here, so choosing a use case replaces any name
                    // read from XML.
                    SelectedUseCaseName = (_selectedUseCase == null) ? null : _selectedUseCase.Name;
                }
            }
        }

        
        /// <summary>
        /// Plain property with no change notification; ReadXml fills it from XML without touching
        /// SelectedUseCase.
        /// </summary>
        public string SelectedUseCaseName { get; set; }


        public double Ambient
        {
            get { return _ambient; }
            set 
            {
                // Any difference larger than double.Epsilon counts as a change: setting 25.0 over
                // the default 25.0 raises nothing, while 25.5 raises Ambient.
                if (Math.Abs(_ambient - value) > double.Epsilon)
                {
                    _ambient = value;
                    NotifyPropertyChanged("Ambient");
                }
            }
        }


        public string Comment
        {
            get { return _comment; }
            set 
            {
                if (_comment != value)
                {
                    _comment = value;
                    NotifyPropertyChanged("Comment");
                }
            }
        }


        [XmlIgnore]
        public List<IPowerProfileSource> PowerProfileSources
        {
            get { return _powerProfileSources; }
            set
            {
                if(_powerProfileSources != value)
                {
                    _powerProfileSources = value;
                    NotifyPropertyChanged("PowerProfileSources");
                    // Each source is cast to ObservableObject for child tracking, so every item in
                    // the list must derive from it, as PowerProfileSource does.
                    EnableChildTracking(from item in PowerProfileSources select (CommonModels.ObservableObject)item); /* children */
                }
            }
        }


        public override string ToString()
        {
            // A use case named Idle with Duration 30 gives "Idle (30 sec)"; a null Duration leaves
            // the number blank.
            return string.Format("{0} ({1} sec)", SelectedUseCaseName != null ? SelectedUseCaseName : "null", Duration);
        }

        /// <summary>
        /// Builds the new list in the order of the given names and reuses the existing source with
        /// each name so its settings survive. A new name gets a new Disabled source, and old
        /// sources that are not named are dropped. With old sources A and B and the names B, C, the
        /// result is the old B followed by a new C.
        /// </summary>
        public void ResetSources(IEnumerable<string> sources)
        {
            var oldSources = PowerProfileSources ?? new List<IPowerProfileSource>();

            //Add new, Remove invalid, Keep existing, and do NOT duplicate existing..
            var newSources = (from x in sources
                              select oldSources.FirstOrDefault(src => src.Name == x) ?? new PowerProfileSource { Name = x } as IPowerProfileSource).Cast<IPowerProfileSource>().ToList();
            
            // Assigning through the property raises the change notification and turns on child
            // tracking for the new list.
            PowerProfileSources = newSources;
			//Since we are creating new ones..
			ValidateAll();
              
        }


        /// <summary>
        /// A null use case resets every source to Disabled with a value of 0.
        /// </summary>
        public void UpdateUseCase(IPowerProfileUseCase usecase)
        {
            // The setter also updates IsDutyCycle and the name, but only when the use case object
            // differs from the current one.
            SelectedUseCase = usecase;

            if(SelectedUseCase == null)
            {
                if (PowerProfileSources != null)
                {
                    foreach (var source in PowerProfileSources)
                    {
                        source.EditMode = Enums.PowerProfileSourceEditMode.Disabled;
                        source.SelectedValue = 0;
                    }
                }
                // Cleared here as well because the setter does nothing when the use case was
                // already null, which would leave a name read from XML in place.
                SelectedUseCaseName = null;
                return;
            }

            // Set again for the same reason: passing the current use case instance would not run
            // the setter.
            SelectedUseCaseName = usecase.Name;

            var powerProfileSources = PowerProfileSources;
            if(powerProfileSources == null)
            {
                return;
            }

            // Only segment sources whose name matches a use case source are touched; other segment
            // sources and unmatched use case sources are left alone.
            foreach (var source in usecase.GetUseCaseSources())
            {
                var existing = powerProfileSources.FirstOrDefault(x => x.Name == source.Name);
                if (existing != null)
                {
                    // Only sources in UserOptions mode get their options refreshed; every other mode is
                    // skipped.
                    switch (existing.EditMode)
                    {
                        case Enums.PowerProfileSourceEditMode.Disabled:
                            continue;
                        case Enums.PowerProfileSourceEditMode.UserOptions:
                            break;
                        default:
                            continue;
                    }
					existing.UserOptions = source.GetOptions();
					if(existing.UserOptions != null)
					{
						// Finds the option whose value equals the stored value, so a value read
						// from XML gets its option back; if none matches and the selection changes
						// to null, the source's setter also clears SelectedValue.
						existing.SelectedUserOption = existing.UserOptions.FirstOrDefault(x => x.Value == existing.SelectedValue);
					}
                }
            }
        }


        #region XmlSerializable Implementation
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Reads the whole segment element at once, which also moves the reader past it.
            XElement PPSElement = XNode.ReadFrom(reader) as XElement;

            // map values to properties
            this.Duration = null;
            // Duration starts as null, so a missing or empty element, which WriteXml emits for
            // null, reads back as null.
            XElement durationElement = PPSElement.Element("Duration");
            if (durationElement != null && !string.IsNullOrEmpty(durationElement.Value))
            {
                this.Duration = int.Parse(durationElement.Value);
            }

            XElement isDutyCycleElement = PPSElement.Element("IsDutyCycle");
            // A missing element means false; WriteXml writes True or False, which bool.Parse
            // accepts.
            this.IsDutyCycle = isDutyCycleElement != null ? bool.Parse(isDutyCycleElement.Value) : false;

            this.DutyCycleCount = null;
            XElement dutyCycleCountElement = PPSElement.Element("DutyCycleCount");
            if (dutyCycleCountElement != null && !string.IsNullOrEmpty(dutyCycleCountElement.Value))
            {
                this.DutyCycleCount = int.Parse(dutyCycleCountElement.Value);
            }

            // Unlike Duration, HighDuration and LowDuration default to 0, so an empty element
            // written for null reads back as 0.
            this.HighDuration = 0;
            XElement highDurationElement = PPSElement.Element("HighDuration");
            if (highDurationElement != null && !string.IsNullOrEmpty(highDurationElement.Value))
            {
                this.HighDuration = int.Parse(highDurationElement.Value);
            }

            this.LowDuration = 0;
            XElement lowDurationElement = PPSElement.Element("LowDuration");
            if (lowDurationElement != null && !string.IsNullOrEmpty(lowDurationElement.Value))
            {
                this.LowDuration = int.Parse(lowDurationElement.Value);
            }

            XElement selectedUseCaseNameElement = PPSElement.Element("SelectedUseCaseName");
            // A missing name element leaves the current name unchanged; SelectedUseCase itself is
            // not set here.
            if (selectedUseCaseNameElement != null)
            {
                this.SelectedUseCaseName = selectedUseCaseNameElement.Value;
            }


            XElement ambientElement = PPSElement.Element("Ambient");
            if (ambientElement != null)
            {
                // Parsed with the invariant culture, the same as in WriteXml; values saved earlier
                // under the current culture are still read with that culture.
                double ambient;
                this.Ambient = double.TryParse(ambientElement.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out ambient) ? ambient : double.Parse(ambientElement.Value);
            }

            // A missing Comment element keeps the current text; an empty element sets an empty
            // comment.
            XElement commentElement = PPSElement.Element("Comment");
            if (commentElement != null)
            {
                this.Comment = commentElement.Value;
            }

            // map the list of sources
            XElement sourcesElement = PPSElement.Element("Sources");
            // Without a Sources element the current list is kept; an empty Sources element gives
            // an empty list.
            if (sourcesElement != null)
            {
                var sources = new List<IPowerProfileSource>();
                foreach (XElement sourceElement in sourcesElement.Elements("Source"))
                {
                    // Each Source child is deserialized on its own, through a reader over just
                    // that element.
                    sources.Add(SourceSerializer.Deserialize(sourceElement.CreateReader()) as PowerProfileSource);
                }
                this.PowerProfileSources = sources;
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // Nullable numbers are written as empty text when null, which ReadXml reads back as
            // null for Duration and DutyCycleCount.
            writer.WriteElementString("Duration", (this.Duration != null) ? this.Duration.Value.ToString() : "");
            writer.WriteElementString("IsDutyCycle", this.IsDutyCycle.ToString());
            writer.WriteElementString("DutyCycleCount", (this.DutyCycleCount != null) ? this.DutyCycleCount.Value.ToString() : "");
            writer.WriteElementString("HighDuration", (this.HighDuration != null) ? this.HighDuration.Value.ToString() : "");
            writer.WriteElementString("LowDuration", (this.LowDuration != null) ? this.LowDuration.Value.ToString() : "");
            writer.WriteElementString("SelectedUseCaseName", this.SelectedUseCaseName);
            // Written with the invariant culture, so 25.5 is always stored as 25.5 whatever the
            // local decimal separator.
            writer.WriteElementString("Ambient", this.Ambient.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Comment", this.Comment);

            // The Sources element is written even when the list is null, so reading it back gives
            // an empty list instead of null.
            writer.WriteStartElement("Sources");

            if (this.PowerProfileSources != null)
            {
                foreach (var source in this.PowerProfileSources)
                {
                    SourceSerializer.Serialize(writer, source);
                }
            }
            writer.WriteEndElement();
        }
        #endregion
	}
}
