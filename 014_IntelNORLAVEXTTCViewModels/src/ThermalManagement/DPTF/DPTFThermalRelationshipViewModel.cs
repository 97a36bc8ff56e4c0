namespace Intel.NORLAVEX.TTC.ViewModels.ThermalManagement.DPTF
{
    using Microsoft.Practices.Prism.Commands;
    using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement.DPTF;
    using Intel.NORLAVEX.TTC.Models.ThermalManagement.DPTF;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;
    using System.Collections.Specialized;

    /// <summary>
    /// Handles Devices and Sensors as a view model
    /// </summary>
    public class DPTFThermalRelationshipViewModel : INotifyPropertyChanged
    {
        #region Members
        /// <summary>
        /// Delegate to be called if we remove the Sensor
        /// </summary>
        /// <param name="vm"></param>
        public delegate void SensorRemovedHandler(DPTFThermalRelationshipViewModel vm);
        /// <summary>
        /// Delegate to be called if we remove a device
        /// </summary>
        public delegate void DeviceRemovedHandler();

        /// <summary>
        /// Get the list of devices names
        /// </summary>
        /// <returns>list of devices names</returns>
        public delegate List<string> DevicesNames();
        /// <summary>
        /// Delegate to be called when we want to get the devices names
        /// </summary>
        public DevicesNames GetDevicesNames;

        /// <summary>
        /// Event handler to Sensor removed
        /// </summary>
        private SensorRemovedHandler mSensorRemovedHandler;

        /// <summary>
        /// Event handler to Device removed
        /// </summary>
        private DeviceRemovedHandler mDeviceRemovedHandler;

        /// <summary>
        /// PropertyChanged event
        /// </summary>
        private PropertyChangedEventHandler mPropertyChangedHandler;

        /// <summary>
        /// Instance of the thermal relationship Model
        /// </summary>
        private ThermalRelationship _Model;
        /// <summary>
        /// Indicates whether the thermal relationship ViewModel has changes not saved in the model
        /// </summary>
        private bool mHasChanges = false;
        /// <summary>
        /// List of devices in the policy
        /// </summary>
        private ObservableCollection<DPTFDeviceViewModel> _PolicyDevices;

        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Intel.NORLAVEX.TTC.ViewModels.ThermalManagement.DPTF.DPTFThermalRelationshipViewModel"/> class
        /// </summary>
        public DPTFThermalRelationshipViewModel()
        {
            // Start with the ten empty priority levels, 10 down to 1, so AddDevice and UpdateModel
            // have levels to work with even before a model is assigned.
            DevicesByPriority = new ObservableCollection<DevicesByPriorityViewModel>();
            BuildDevicesByPriority();

            AvailableDevices = new ObservableCollection<DPTFDeviceViewModel>();

            // Both commands can always execute. A null device passed to RemoveDevice changes
            // nothing.
            this.RemoveSensor = new DelegateCommand(
                () => { this.OnRemoveSensor(); },
                () => { return true; });

            this.RemoveDevice = new DelegateCommand<DPTFDeviceViewModel>(
                x => { this.OnRemoveDevice(x); },
                x => { return true; });
        }
        /// <summary>
        /// Command to Remove Sensor
        /// </summary>
        public ICommand RemoveSensor { get; protected set; }

        /// <summary>
        /// Command to Remove Device
        /// </summary>
        public ICommand RemoveDevice { get; protected set; }

        /// <summary>
        /// Event raised when Sensor is removed
        /// </summary>
        public event SensorRemovedHandler SensorRemoved
        {
            // The explicit accessors keep the subscribers in mSensorRemovedHandler so that
            // OnRemoveSensor can invoke them with this view model as the argument.
            add
            {
                mSensorRemovedHandler = (SensorRemovedHandler)Delegate.Combine(mSensorRemovedHandler, value);
            }
            remove
            {
                mSensorRemovedHandler = (SensorRemovedHandler)Delegate.Remove(mSensorRemovedHandler, value);
            }
        }

        /// <summary>
        /// Event raised when a Device is removed
        /// </summary>
        public event DeviceRemovedHandler DeviceRemovedWorkaround
        {
            add
            {
                mDeviceRemovedHandler = (DeviceRemovedHandler)Delegate.Combine(mDeviceRemovedHandler, value);
            }
            remove
            {
                mDeviceRemovedHandler = (DeviceRemovedHandler)Delegate.Remove(mDeviceRemovedHandler, value);
            }
        }

        /// <summary>
        /// Gets or sets the thermal relation ship model that is used to retrieve\save
        /// the information of this viewmodel object
        /// </summary>
        public ThermalRelationship Model
        {
            get
            {
                return _Model;
            }
            set
            {
                // This is a reference comparison, so assigning the same model instance again does
                // not rebuild the priority levels.
                if (_Model != value)
                {
                    _Model = value;

                    // PolicyDevices must already be set before a model with assigned devices is
                    // given here, because the rebuild looks up each device name in it.
                    UpdateViewModelDevices();

                    // A null property name tells WPF bindings that every property changed, so
                    // SensorName, Threshold and SamplePeriod are re-read from the new model.
                    NotifyPropertyChanged(null);
                }
            }
        }
        /// <summary>
        /// Gets or sets a value that indicates whether the thermal relationship viewmodel has changes that are not saved yet in the model.
        /// </summary>
        public bool HasChanges
        {
            get
            {
                return mHasChanges;
            }
            set
            {
                if (mHasChanges != value)
                {
                    mHasChanges = value;
                    NotifyPropertyChanged("HasChanges");
                }
            }
        }

        /// <summary>
        /// Gets and sets DevicesByPriority
        /// </summary>
        public ObservableCollection<DevicesByPriorityViewModel> DevicesByPriority { get; set; }

        /// <summary>
        /// Gets and sets PolicyDevices
        /// </summary>
        public ObservableCollection<DPTFDeviceViewModel> PolicyDevices
        {
            get
            {
                return _PolicyDevices;
            }
            set
            {
                if (_PolicyDevices != value)
                {
                    _PolicyDevices = value;
                    // Removing a device from this list also removes it from its priority level and
                    // from the model (see OnPolicyDevicesChanged).
                    if (_PolicyDevices != null)
                    {
                        this.PolicyDevices.CollectionChanged += new NotifyCollectionChangedEventHandler(OnPolicyDevicesChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Gets and sets AvailableDevices
        /// </summary>
        public ObservableCollection<DPTFDeviceViewModel> AvailableDevices { get; set; }

        /// <summary>
        /// Sensor name
        /// </summary>
        public string SensorName
        {
            get
            {
                if (Model == null)
                {
                    return null;
                }

                return this.Model.Sensor.Name;
            }
            set
            {
                // Without a model the value is dropped. Only a value that differs from the model
                // marks HasChanges.
                if (Model != null && this.Model.Sensor.Name != value)
                {
                    this.Model.Sensor.Name = value;
                    this.NotifyPropertyChanged("SensorName");
                    this.HasChanges = true;
                }
            }
        }

        /// <summary>
        /// Sensor threshold
        /// </summary>
        public double? Threshold
        {
            get
            {
                if (Model == null)
                {
                    return null;
                }

                return this.Model.Sensor.Threshold;
            }
            set
            {
                if (Model != null && this.Model.Sensor.Threshold != value)
                {
                    // A null value is not written to the model, but the notification and
                    // HasChanges below still happen.
                    if (value != null)
                    {
                        this.Model.Sensor.Threshold = (double)value;
                    }

                    this.NotifyPropertyChanged("Threshold");
                    this.HasChanges = true;
                }
            }
        }

        /// <summary>
        /// Sensor SamplePeriod
        /// </summary>
        public double? SamplePeriod
        {
            get
            {
                if (Model == null)
                {
                    return null;
                }

                return this.Model.Sensor.SamplePeriod;
            }
            set
            {
                if (Model != null && this.Model.Sensor.SamplePeriod != value)
                {
                    // As with Threshold, a null value leaves the model's sample period as it was.
                    if (value != null)
                    {
                        this.Model.Sensor.SamplePeriod = (double)value;
                    }

                    this.NotifyPropertyChanged("SamplePeriod");
                    this.HasChanges = true;
                }
            }
        }
        #region Methods
        /// <summary>
        /// Rebuild the available policy device from the DeviceByPriority
        /// </summary>
        public void UpdateAvailableDevices()
        {
            // Available devices are the policy devices that sit in no priority level. For example,
            // policy A, B, C with A at priority 10 gives B and C. The list stays empty when
            // PolicyDevices is null.
            AvailableDevices.Clear();

            if (PolicyDevices == null)
            {
                return;
            }

            List<DPTFDeviceViewModel> enabled = new List<DPTFDeviceViewModel>();
            enabled.AddRange(PolicyDevices);

            List<DPTFDeviceViewModel> devices = new List<DPTFDeviceViewModel>();

            foreach (DevicesByPriorityViewModel dbp in DevicesByPriority)
            {
                devices.AddRange(dbp.Devices);
            }

            // Except compares using the devices' equality and also removes duplicates from the
            // result.
            enabled = enabled.Except(devices).ToList();

            foreach (DPTFDeviceViewModel device in enabled)
            {
                AvailableDevices.Add(device);
            }
        }
        /// <summary>
        /// Adds a device to the first priority that has no devices yet
        /// </summary>
        public void AddDevice(DPTFDeviceViewModel device_vm)
        {
            // The levels are ordered 10 down to 1, so this picks the highest-numbered empty level.
            // With 10 and 9 occupied, the device goes to 8.
            DevicesByPriorityViewModel dbpvm = DevicesByPriority.FirstOrDefault(x => (x != null && x.Devices.Count == 0));

            if (dbpvm != null)
            {
                dbpvm.Devices.Add(device_vm);
                this.Model.AddDevice(device_vm.Name, dbpvm.Priority);
            }
            //else add to the lowest priority
            else
            {
                // All ten levels already hold devices, so the last entry, priority 1, takes the
                // extra device.
                DevicesByPriority.Last().Devices.Add(device_vm);
                this.Model.AddDevice(device_vm.Name, DevicesByPriority.Last().Priority);
            }

            this.HasChanges = true;
        }
        /// <summary>
        /// Updates the model based on the Devices by priority
        /// </summary>
        public void UpdateModel()
        {
            // The model list is rebuilt from scratch with one pair per level, including empty
            // levels. It ends with ten entries in the order 10 to 1.
            Model.DevicesByPriority.Clear();

            foreach (DevicesByPriorityViewModel vm in DevicesByPriority)
            {
                PriorityDevicesPair mdbp = new PriorityDevicesPair()
                {
                    Priority = vm.Priority,
                };

                foreach (DPTFDeviceViewModel vm_device in vm.Devices)
                {
                    mdbp.Devices.Add(vm_device.Name);
                }

                Model.DevicesByPriority.Add(mdbp);
            }

            this.HasChanges = true;
        }
        /// <summary>
        /// Update the UI model
        /// </summary>
        private void UpdateViewModelDevices()
        {
            // The levels are rebuilt before the null check, so a null model leaves ten empty
            // levels.
            DevicesByPriority.Clear();
            BuildDevicesByPriority();

            if (this.Model == null)
            {
                return;
            }

            foreach (PriorityDevicesPair devices_priority in this.Model.DevicesByPriority)
            {
                foreach (string device_name in devices_priority.Devices)
                {
                    // Device names in the model that match no policy device are skipped.
                    DPTFDeviceViewModel vm = PolicyDevices.FirstOrDefault(x => (x.Name == device_name));

                    if (vm != null)
                    {
                        // First throws if the model holds a priority outside 1 to 10, since only
                        // those levels exist.
                        DevicesByPriority.First(x => x.Priority == devices_priority.Priority).Devices.Add(vm);
                    }
                }
            }
        }
        /// <summary>
        /// Raises the sensor removed event
        /// </summary>
        private void OnRemoveSensor()
        {
            if (this.mSensorRemovedHandler != null)
            {
                mSensorRemovedHandler(this);
            }
        }

        /// <summary>
        /// Device was removed by the policy element settings
        /// </summary>
        /// <param name="device_vm">device removed or null if we are moving</param>
        private void OnRemoveDevice(DPTFDeviceViewModel device_vm)
        {
            // The first level that contains the device is the one it is removed from.
            DevicesByPriorityViewModel dbpvm = DevicesByPriority.FirstOrDefault(x => (x.Devices.Contains(device_vm)));

            if (device_vm == null || dbpvm == null)
            {
                return;
            }

            dbpvm.Devices.Remove(device_vm);

            // The device goes back to the available list so it can be assigned again, and the
            // model entry is removed by name.
            AvailableDevices.Add(device_vm);

            Model.RemoveDevice(device_vm.Name);

            // Listeners are told only after both the view model and the model have been updated.
            if (this.mDeviceRemovedHandler != null)
            {
                this.mDeviceRemovedHandler();
            }

            this.HasChanges = true;
        }
        /// <summary>
        /// Handler for the policy devices changed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPolicyDevicesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only removed or replaced items are handled. Devices added to the policy list are
            // placed neither in a level nor in AvailableDevices until UpdateAvailableDevices runs.
            if (e.OldItems != null)
            {
                foreach (DPTFDeviceViewModel old_device in e.OldItems)
                {
                    DevicesByPriorityViewModel dbpvm = DevicesByPriority.FirstOrDefault(x => (x.Devices.Contains(old_device)));

                    if (dbpvm != null)
                    {
                        dbpvm.Devices.Remove(old_device);
                        Model.RemoveDevice(old_device.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Build the devices by priority from 10 to 1
        /// </summary>
        private void BuildDevicesByPriority()
        {
            // Counting down puts priority 10 first and priority 1 last. AddDevice relies on this
            // order for its fallback to the last entry.
            for (int i = 10; i >= 1; i--)
            {
                DevicesByPriorityViewModel dbp = new DevicesByPriorityViewModel()
                {
                    Priority = (uint)i
                };

                DevicesByPriority.Add(dbp);
            }
        }
        #endregion
        /// <summary>
        /// Event for Notify Property Changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // The explicit accessors store subscribers in mPropertyChangedHandler, which
                // NotifyPropertyChanged invokes.
                mPropertyChangedHandler = (PropertyChangedEventHandler)System.Delegate.Combine(mPropertyChangedHandler, value);
            }
            remove
            {
                mPropertyChangedHandler = (PropertyChangedEventHandler)System.Delegate.Remove(mPropertyChangedHandler, value);
            }
        }

        /// <summary>
        /// Notifies the UI if Property Changes
        /// </summary>
        /// <param name="name">Property Name</param>
        protected void NotifyPropertyChanged(string name)
        {
            if (mPropertyChangedHandler != null)
            {
                mPropertyChangedHandler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
