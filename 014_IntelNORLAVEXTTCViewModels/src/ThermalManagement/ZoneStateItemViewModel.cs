/*
 * Wraps one ZoneState model for WPF binding, mirroring its sensor thresholds and device states as
 * collections of child view models, each given the model's list plus an index into it. Assigning
 * Model rebuilds both collections. Add methods append one child, while remove methods edit the
 * model and then rebuild everything so the indices stay aligned. Collection-changed handlers hook
 * each child's PropertyChanged, so a child edit, like a name or poll-delay edit, sets HasChanges.
 * A multi-value converter in the same file looks up a device's list of states by name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
using Intel.NORLAVEX.TTC.Models.ThermalManagement;

namespace Intel.NORLAVEX.TTC.ViewModels.ThermalManagement
{
    public class ZoneStateItemViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private ZoneState mModel = null;

        public ZoneState Model
        {
            get { return mModel; }
            set
            {
                // The rebuild and notification run only when the new value compares unequal to the
                // current one.
                if (mModel != value)
                {
                    mModel = value;
                    UpdateThresholds();
                    UpdateDevicesStates();
                    // A null property name tells WPF bindings that every property may have
                    // changed, so all bound values are re-read after a model swap.
                    NotifyPropertyChanged(null);
                }
            }
        }

        private bool mHasChanges;
        public bool HasChanges
        {
            get { return mHasChanges; }
            set
            {
                if (mHasChanges != value)
                {
                    mHasChanges = value;
                    NotifyPropertyChanged("HasChanges");
                }
            }
        }

        public string ZoneStateName
        {
            get { return Model?.Name; }
            // There is no equality check here, so assigning the same name still raises the
            // notification and marks HasChanges.
            set
            {
                if (Model != null)
                {
                    Model.Name = value;
                    NotifyPropertyChanged("ZoneStateName");
                    HasChanges = true;
                }
            }
        }

        public double ZonePollDelay
        {
            // Falls back to 0 when no model is attached.
            get { return Model?.PollDelay ?? 0; }
            set
            {
                if (Model != null && value != Model.PollDelay)
                {
                    Model.PollDelay = value;
                    NotifyPropertyChanged("ZonePollDelay");
                    HasChanges = true;
                }
            }
        }

        public ObservableCollection<SensorThresholdItemViewModel> SensorsThresholds { get; set; }

        public ObservableCollection<DeviceStateItemViewModel> DevicesStates { get; set; }

        public ZoneStateItemViewModel(ZoneState model)
        {
            // Both collections and their handlers must exist before Model is assigned below,
            // because the Model setter clears and refills them, and children added then must
            // already be hooked.
            SensorsThresholds = new ObservableCollection<SensorThresholdItemViewModel>();
            SensorsThresholds.CollectionChanged += OnThresholdsCollectionChanged;

            DevicesStates = new ObservableCollection<DeviceStateItemViewModel>();
            DevicesStates.CollectionChanged += OnDevicesStatesCollectionChanged;

            Model = model;
        }

        public void AddSensorThreshold(string sensor)
        {
            if (Model == null)
                return;

            Model.AddSensorThreshold(sensor);
            // The new child gets index Count - 1, which assumes the model put the new entry last;
            // with three existing entries it would point at index 3.
            SensorsThresholds.Add(new SensorThresholdItemViewModel(Model.SensorsThresholds, Model.SensorsThresholds.Count - 1));
        }

        public void RemoveSensorThreshold(string sensor)
        {
            if (Model == null)
                return;
            Model.RemoveSensorThreshold(sensor);
            // Rebuilds all children rather than removing one, because each child holds a fixed
            // index: removing entry 1 of 4 would otherwise leave the old index-3 child pointing
            // past the end.
            UpdateThresholds();
        }

        public void UpdateThresholds()
        {
            // Clearing first means a null model leaves an empty collection rather than stale
            // children.
            SensorsThresholds.Clear();

            if (Model == null)
                return;

            for (int i = 0; i < Model.SensorsThresholds.Count; i++)
            {
                SensorsThresholds.Add(new SensorThresholdItemViewModel(Model.SensorsThresholds, i));
            }
        }

        public void AddDevice(string device)
        {
            if (Model == null)
                return;
            // A new device starts paired with an empty state string.
            var devicePair = new DeviceStatePair(device, "");
            Model.DevicesStates.Add(devicePair);
            DevicesStates.Add(new DeviceStateItemViewModel(Model.DevicesStates, Model.DevicesStates.Count - 1));
        }

        public void RemoveDevice(string device)
        {
            if (Model == null)
                return;
            // Single throws if no child, or more than one, has this name. The child's position is
            // used as the model index, which relies on both lists being built in the same order by
            // AddDevice and UpdateDevicesStates.
            var indexToDelete = DevicesStates.IndexOf(DevicesStates.Single(x => x.DeviceName == device));
            Model.DevicesStates.RemoveAt(indexToDelete);
            // Rebuilt for the same index-shift reason as the thresholds.
            UpdateDevicesStates();
        }

        public void UpdateDevicesStates()
        {
            DevicesStates.Clear();

            if (Model == null)
                return;

            for (int i = 0; i < Model.DevicesStates.Count(); i++)
            {
                DevicesStates.Add(new DeviceStateItemViewModel(Model.DevicesStates, i));
            }
        }

        public void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        void OnThresholdsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Remove unhooks departing children and Add hooks new ones, so each listed child
            // reports edits to this view model.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (SensorThresholdItemViewModel sensor_vm in e.OldItems)
                {
                    sensor_vm.PropertyChanged -= SensorItemPropertyChanged;
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (SensorThresholdItemViewModel sensor_vm in e.NewItems)
                {
                    sensor_vm.PropertyChanged += SensorItemPropertyChanged;
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                // Clear raises Reset without listing old items, so only the items still in the
                // collection can be walked here.
                var sensorsCollection = sender as ObservableCollection<SensorThresholdItemViewModel>;
                if (sensorsCollection == null)
                    return;
                foreach (var sensor_vm in sensorsCollection)
                {
                    // Unsubscribing before subscribing keeps each child from being hooked twice.
                    sensor_vm.PropertyChanged -= SensorItemPropertyChanged;
                    sensor_vm.PropertyChanged += SensorItemPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Any property change on any threshold child marks the zone as modified, whatever the
        /// property.
        /// </summary>
        void SensorItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            HasChanges = true;
        }

        void OnDevicesStatesCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (DeviceStateItemViewModel device_vm in e.OldItems)
                {
                    device_vm.PropertyChanged -= StateItemPropertyChanged;
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (DeviceStateItemViewModel device_vm in e.NewItems)
                {
                    device_vm.PropertyChanged += StateItemPropertyChanged;
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                var devicesStatesCollection = sender as ObservableCollection<DeviceStateItemViewModel>;
                if (devicesStatesCollection == null)
                    return;
                foreach (var device_vm in devicesStatesCollection)
                {
                    device_vm.PropertyChanged -= StateItemPropertyChanged;
                    device_vm.PropertyChanged += StateItemPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Any property change on a device-state child marks the zone as modified.
        /// </summary>
        public void StateItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            HasChanges = true;
        }
    }

    /// <summary>
    /// Multi-binding converter: the first value is a device name, and the second is a collection
    /// pairing device names with their lists of state strings.
    /// </summary>
    public class DeviceToStatesList : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns null when the value count is wrong or either value has an unexpected type,
            // leaving the binding without a result.
            if (values.Count() != 2)
                return null;

            var deviceName = values[0] as string;
            if (deviceName == null)
                return null;

            var statesPair = values[1] as ObservableCollection<KeyValuePair<string, ObservableCollection<string>>>;
            if (statesPair == null)
                return null;

            // Single throws if the name has no entry or more than one.
            return statesPair.Single(x => x.Key == deviceName).Value;

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Converting back is unsupported, so bindings using this converter can only be
            // one-way.
            throw new NotImplementedException();
        }
    }
}
