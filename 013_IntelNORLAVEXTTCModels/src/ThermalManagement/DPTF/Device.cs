/*
 * Describes a throttling device by its name, its number of steps and the sources it limits.
 * NumberOfSteps defaults to 1 and the source list starts empty. ToString returns the name.
 */
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement.DPTF;
using System.Collections.Generic;

namespace Intel.NORLAVEX.TTC.Models.ThermalManagement.DPTF
{
    public class Device : IDevice
    {
        #region Properties

        public string Name { get; set; }

        public uint NumberOfSteps { get; set; }

        public List<Source> Sources { get; set; }

        IEnumerable<ISource> IDevice.Sources { get { return Sources; } }

        #endregion

        #region Constructors

        public Device()
        {
            Sources = new List<Source>();
            NumberOfSteps = 1;
        }

        #endregion

        #region Methods

        public override string ToString()
        {
            return Name;
        }

        #endregion
    }
}
