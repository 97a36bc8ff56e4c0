/*
 * A named plot point whose coordinates and temperature are nullable, so each can be unset.
 * Temperature is not written to XML, so it is null after deserialization.
 */
using System.Xml.Serialization;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;

namespace Intel.NORLAVEX.TTC.Models.Characterization
{
    public class TemperaturePoint : ITemperaturePoint
    {
        public string Name { get; set; }

        public double? XValue { get; set; }

        public double? YValue { get; set; }

        [XmlIgnore]
        public double? Temperature { get; set; }

        /// <summary>
        /// Typed as object; the copy constructor and Copy both hand over the same reference.
        /// </summary>
        public object Color { get; set; }

        public TemperaturePoint()
        {
            
        }

        public TemperaturePoint(ITemperaturePoint other)
        {
            Name = other.Name;
            XValue = other.XValue;
            YValue = other.YValue;
            Temperature = other.Temperature;
            Color = other.Color;
        }

        /// <summary>
        /// Sets the same five fields as the copy constructor, Temperature included.
        /// </summary>
        public ITemperaturePoint Copy()
        {
            var tPoint = new TemperaturePoint
            {
                Name = Name,
                Temperature = Temperature,
                XValue = XValue,
                YValue = YValue,
                Color = Color
            };
            return tPoint;
        }
    }
}
