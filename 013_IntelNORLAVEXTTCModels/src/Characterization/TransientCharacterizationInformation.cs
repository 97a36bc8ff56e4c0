using System.Collections.Generic;
using System.Runtime.Serialization;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;

namespace Intel.NORLAVEX.TTC.Models.Characterization
{
    /// <summary>
    /// Only members marked with DataMember take part in DataContract serialization, and none of the
    /// properties here carry that attribute.
    /// </summary>
    [DataContract]
    public class TransientCharacterizationInformation : ITransientCharacterizationInformation
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TransientCharacterizationInformation()
        {
            // Both members are created up front so a new instance never exposes a null plot or a
            // null list.
            TemperaturePlotInformation = new TemperaturePlotInformation();
            InformationElements = new List<InformationElement>();
        }

        #region Properties
        /// <summary>
        /// Transient characterization name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Transient characterization description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Transient characterization date created
        /// </summary>
        public string Date { get; set; }

        /// <summary>
        /// Instance of TemperaturePlotInformation that belongs to the Transient
        /// Characterization  information.(May or may not be used)
        /// </summary>
        public TemperaturePlotInformation TemperaturePlotInformation { get; set; }

        /// <summary>
        /// List of string key value pairs stored in an instance of an Information Element
        /// </summary>
        public List<InformationElement> InformationElements { get; set; }
        #endregion

        /// <summary>
        /// Returns the concrete plot object through its interface, so callers that only see the
        /// interface can still reach it.
        /// </summary>
        public ITemperaturePlotInformation GetTemperaturePlotInformation()
        {
            return TemperaturePlotInformation;
        }
    }
}
