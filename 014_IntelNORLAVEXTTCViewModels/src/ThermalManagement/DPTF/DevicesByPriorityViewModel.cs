namespace Intel.NORLAVEX.TTC.ViewModels.ThermalManagement.DPTF
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// The devices of a thermal relationship that share one priority level.
    /// </summary>
    public class DevicesByPriorityViewModel
    {
        public DevicesByPriorityViewModel()
        {
            Devices = new ObservableCollection<DPTFDeviceViewModel>();
        }

        /// <summary>
        /// The level, 10 being the highest.
        /// </summary>
        public uint Priority { get; set; }

        public ObservableCollection<DPTFDeviceViewModel> Devices { get; protected set; }
    }
}
