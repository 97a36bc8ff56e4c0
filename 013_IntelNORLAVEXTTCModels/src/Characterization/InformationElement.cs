using Intel.NORLAVEX.TTC.Interfaces.Characterization;

namespace Intel.NORLAVEX.TTC.Models.Characterization
{
    /// <summary>
    /// This class represents an sub-element on a dependent power source.
    /// This class is used for selection as well as updates to demand and observed power.
    /// </summary>
    public class InformationElement : IInformationElement
    {
        public string ElementName { get; set; }
        public string ElementValue { get; set; }

        public InformationElement()
        {
            
        }

        /// <summary>
        /// Copies both strings from another element so the new one is separate from its interface
        /// source.
        /// </summary>
        public InformationElement(IInformationElement other)
        {
            ElementName = other.ElementName;
            ElementValue = other.ElementValue;
        }
    }
}
