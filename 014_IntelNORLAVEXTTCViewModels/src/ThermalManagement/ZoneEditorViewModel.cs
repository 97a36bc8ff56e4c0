/*
 * Edits one thermal zone model for a WPF view through bindable properties and commands. Assigning
 * ZoneModel rebuilds the per-state child view models and the selected sensor and device lists from
 * the model, then announces that every property changed. Scalar edits and changes to the sensor or
 * device selection write straight into the model and set HasChanges. Sensor and device additions
 * and removals are passed on to each child state view model. A child reporting HasChanges = true
 * raises this flag, and clearing the flag here clears it on every child. The commands that
 * dereference ZoneModel without a check expect it to have been assigned first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
using Intel.NORLAVEX.TTC.Models.ThermalManagement;
using Microsoft.Practices.Prism.Commands;

namespace Intel.NORLAVEX.TTC.ViewModels.ThermalManagement
{
    public class ZoneEditorViewModel : INotifyPropertyChanged
    {
        public ICommand AddThermalState { get; protected set; }
        public ICommand RemoveThermalState { get; protected set; }
        public ICommand RemoveSensorFromStates { get; protected set; }
        public ICommand RemoveDeviceFromStates { get; protected set; }

        public event ObjectRenamedHandler NameChanged;

        /// <summary>
        /// The owner supplies this callback to list the names of all zones. ZonesNamesAlreadyTaken
        /// returns null when it is not set.
        /// </summary>
        public delegate List<string> UsedZonesNames();
        public UsedZonesNames GetUsedZonesNames;

        private Zone mZone;
        private bool mHasChanges; 

        public Zone ZoneModel
        {
            get { return mZone; }
            set
            {
                mZone = value;                

                UpdateZoneStates();
                UpdateSelectedSensors();
                UpdateSelectedDevices();

                // A null property name tells WPF bindings that all properties changed, so every
                // bound value is re-read after the new zone is loaded.
                NotifyPropertyChanged(null);
            }
        }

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
                   
                    // Only a reset is pushed down to the children. A child flipping to false
                    // raises its own HasChanges event, but OnStateViewModelChanged reacts only to
                    // true, so no loop occurs.
                    if (value == false)
                    {                       
                        foreach (var item in ZoneStatesViewModels)
                        {
                            item.HasChanges = false;
                        }                        
                    }

                    NotifyPropertyChanged("HasChanges");                        
                }
            }
        }        

        public int SensorLogic
        {
            get { return ZoneModel != null ? ZoneModel.SensorLogic : 0; }
            set
            {
                if (ZoneModel != null && value != ZoneModel.SensorLogic)
                {
                    ZoneModel.SensorLogic = value;
                    NotifyPropertyChanged("SensorLogic");
                    HasChanges = true;
                }
            }
        }
        
        public bool CriticalShutdown
        {
            // The model stores the flag as an int, and only 1 reads as true. For a stored 2 the
            // getter returns false, and setting false then writes 0 because 0 differs from 2.
            get { return ZoneModel != null ? ZoneModel.CriticalShutdown == 1 : false; }
            set
            {
                int value_as_int = value == true ? 1 : 0;

                if (ZoneModel != null && ZoneModel.CriticalShutdown != value_as_int)
                {
                    ZoneModel.CriticalShutdown = value_as_int;
                    NotifyPropertyChanged("CriticalShutdown");
                    HasChanges = true;
                }
            }
        }

        public double DebounceInterval
        {
            get { return ZoneModel != null ? ZoneModel.DebounceInterval : 0; }
            set
            {
                if (ZoneModel != null && value != ZoneModel.DebounceInterval)
                {
                    ZoneModel.DebounceInterval = value;
                    NotifyPropertyChanged("DebounceInterval");
                    HasChanges = true;
                }
            }
        }       

        public ObservableCollection<IZoneState> ZoneStates
        {
            // Passes through to the model with no change notification and no rebuild of
            // ZoneStatesViewModels.
            get { return mZone != null ? mZone.ZoneStates : null; }
            set { if (mZone != null) mZone.ZoneStates = value; }
        }

        public List<string> ZonesNamesAlreadyTaken 
        {
            get
            {
                if (GetUsedZonesNames == null)
                    return null;

                List<string> sensor_names = GetUsedZonesNames();
                // The zone's own name is dropped so it does not count as taken when validating a
                // rename. List.Remove drops only the first match.
                sensor_names.Remove(ZoneName);
                return sensor_names;
            }
        }

        public List<string> SensorsNames { get; set; }
        public ObservableCollection<string> SelectedSensorsNames { get; set; }
        public List<string> AvailableSensorsNames
        {
            // Computed on each read as the set difference, which also collapses duplicates. For
            // example, all {A,B,C} and selected {B} gives {A,C}. Because nothing is cached, the
            // methods that change the selection raise AvailableSensorsNames themselves.
            get { return ZoneModel != null ? SensorsNames.Except(SelectedSensorsNames).ToList() : null; }
        }

        public List<string> DevicesNames
        {
            // Device names are the keys of AllDevicesAndStates, in its current order.
            get { return AllDevicesAndStates.Select(x => x.Key ).ToList(); }
        }

        public ObservableCollection<string> SelectedDevicesNames { get; set; }
        public List<string> AvailableDevicesNames
        {
            get { return ZoneModel != null ? DevicesNames.Except(SelectedDevicesNames).ToList() : null; }
        }

        /// <summary>
        /// Maps each device name to its throttle state names. The lookups below use Single, so a
        /// name that is missing or present twice makes them throw InvalidOperationException.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, ObservableCollection<string>>> AllDevicesAndStates { get; set; }

        public ObservableCollection<ZoneStateItemViewModel> ZoneStatesViewModels
        { get; protected set; }

        public string ZoneName 
        {
            get
            {
                return mZone != null ? mZone.ZoneName : null;
            }
            set
            {
                if (mZone != null && value != mZone.ZoneName)
                {
                    string old_name = mZone.ZoneName;
                    mZone.ZoneName = value;
                    NotifyPropertyChanged("ZoneName");
                    // HasChanges is set before NameChanged fires, and NameChanged uses the model,
                    // not this view model, as its sender.
                    HasChanges = true;

                    if (NameChanged != null)
                    {
                        NameChanged(mZone, new ObjectRenamedEventArgs(old_name, value));
                    }
                }
            }
        }

        public List<string> AffectedThrottleDevices { get; set; }

        public ZoneEditorViewModel()
        {
            // Every command is always executable. RemoveSensorFromStates takes a nullable position
            // in SelectedSensorsNames, and RemoveDeviceFromStates takes a device name.
            AddThermalState = new DelegateCommand(OnAddThermalState, () => { return true; });
            RemoveThermalState = new DelegateCommand<ZoneStateItemViewModel>(OnRemoveThermalState, (x) => { return true; });
            RemoveSensorFromStates = new DelegateCommand<int?>(OnRemoveSensorFromStates, (x) => { return true; });
            RemoveDeviceFromStates = new DelegateCommand<string>(OnRemoveDeviceFromStates, (x) => { return true; });

            // The view model itself never replaces these collections; it only clears and refills
            // them, so existing bindings keep pointing at the same instances.
            ZoneStatesViewModels = new ObservableCollection<ZoneStateItemViewModel>();
            SensorsNames = new List<string>();
            SelectedSensorsNames = new ObservableCollection<string>();
            SelectedDevicesNames = new ObservableCollection<string>();
            AllDevicesAndStates = new ObservableCollection<KeyValuePair<string, ObservableCollection<string>>>();
        }

        #region IPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        /// <summary>
        /// Each existing state gets a threshold entry for the sensor before the name joins the
        /// selection, so states created later by OnAddThermalState also include it.
        /// </summary>
        public void AddSensorToStates(string sensor)
        {
            if (ZoneModel == null)
                return;

            foreach (ZoneStateItemViewModel state_vm in ZoneStatesViewModels)
            {
                state_vm.AddSensorThreshold(sensor);
            }

            SelectedSensorsNames.Add(sensor);
            NotifyPropertyChanged("AvailableSensorsNames");
            HasChanges = true;
        }

        public void AddDeviceToStates(string device)
        {
            if (ZoneModel == null)
                return;            

            // Unlike the sensor path, the selection is updated before the states here.
            SelectedDevicesNames.Add(device);

            foreach (ZoneStateItemViewModel state_vm in ZoneStatesViewModels)
            {
                state_vm.AddDevice(device);
            }

            NotifyPropertyChanged("AvailableDevicesNames");
            HasChanges = true;
        }

        public void OnThrottleStateAddedToSelectedDevice(string device, string state)
        {
            // Changes the state list shared with this device's entry. Any binding to that
            // ObservableCollection sees the new state directly.
            KeyValuePair<string, ObservableCollection<string>> kvp = AllDevicesAndStates.Single(x => x.Key == device);
            kvp.Value.Add(state);            
        }

        public void OnThrottleStateRemovedFromSelectedDevice(string device, string state)
        {
            KeyValuePair<string, ObservableCollection<string>> kvp = AllDevicesAndStates.Single(x => x.Key == device);
            kvp.Value.Remove(state);           
        }

        /// <summary>
        /// Bubbles child edits up. Only a child turning HasChanges on marks the zone changed; a
        /// child turning it off leaves the zone flag alone.
        /// </summary>
        public void OnStateViewModelChanged(object sender, PropertyChangedEventArgs args)
        {
            ZoneStateItemViewModel state_vm = (sender as ZoneStateItemViewModel);

            if (state_vm == null)
                return;

            if (args.PropertyName == "HasChanges" && state_vm.HasChanges == true)
            {                                 
                HasChanges = true;
            }            
        }

        /// <summary>
        /// Copies the current order of ZoneStatesViewModels back into the model, so a reordering
        /// done by the drop is saved to the zone's state list.
        /// </summary>
        public void OnDropStatesList(object sender, DragEventArgs e)
        {
            ZoneModel.ZoneStates.Clear();

            foreach (ZoneStateItemViewModel state in ZoneStatesViewModels)
            {
                ZoneModel.ZoneStates.Add(state.Model);
            }

            HasChanges = true;
        }

        /// <summary>
        /// Called after a sensor has been removed elsewhere. Each state re-reads its thresholds,
        /// and HasChanges is not set.
        /// </summary>
        public void SensorRemovedUpdateZoneStates()
        {
            foreach (ZoneStateItemViewModel state_vm in ZoneStatesViewModels)
            {
                state_vm.UpdateThresholds();
            }

            NotifyPropertyChanged("AvailableSensorsNames");
        }

        public void DeviceRemovedUpdateZone(IThrottleDevice device)
        {
            // The device's entry and selection are removed first, so each state refreshes against
            // the reduced device data.
            RemoveThrottleDeviceName(device);

            foreach (ZoneStateItemViewModel state_vm in ZoneStatesViewModels)
            {
                state_vm.UpdateDevicesStates();
            }
        }

        public void RemoveThrottleDeviceName(IThrottleDevice device)
        {
            // Throws InvalidOperationException unless exactly one entry has the device's
            // CDeviceName.
            KeyValuePair<string, ObservableCollection<string>> pair_to_remove = AllDevicesAndStates.Single(x => x.Key == device.CDeviceName);
            AllDevicesAndStates.Remove(pair_to_remove);

            if (SelectedDevicesNames != null )
                SelectedDevicesNames.Remove(device.CDeviceName);
        }

        public void ThrottleDeviceNameChanged(string old_name, string new_name)
        {
            KeyValuePair<string, ObservableCollection<string>> pair = AllDevicesAndStates.Single(x => x.Key == old_name);
                
            var dev_states = pair.Value;
            int index = AllDevicesAndStates.IndexOf(pair);

            // KeyValuePair is immutable, so the entry is replaced at the same index. This keeps
            // the list order and reuses the same state collection under the new key.
            AllDevicesAndStates[index] = new KeyValuePair<string, ObservableCollection<string>>(new_name, dev_states);

            int index_tmp = SelectedDevicesNames.IndexOf(old_name);
            if (index_tmp >= 0)
            {
                // RemoveAt followed by Insert keeps the renamed device at its old position in the
                // selection. Only the first match is replaced.
                SelectedDevicesNames.RemoveAt(index_tmp);
                SelectedDevicesNames.Insert(index_tmp, new_name);
            }

            NotifyPropertyChanged("AvailableDevicesNames");
        }

        #region Private methods

        private void UpdateZoneStates()
        {
            ZoneStatesViewModels.Clear();

            if (ZoneModel == null)
                return;

            // The loop variable is typed as ZoneState, so each element of the model's ZoneStates
            // must be that concrete type or the cast throws InvalidCastException.
            foreach (ZoneState state in ZoneModel.ZoneStates)
            {
                ZoneStateItemViewModel state_vm = new ZoneStateItemViewModel(state);
                ZoneStatesViewModels.Add(state_vm);

                // Subscribing each child is what lets its edits mark this zone as changed.
                state_vm.PropertyChanged += new PropertyChangedEventHandler(OnStateViewModelChanged); 
            }
        }

        private void UpdateSelectedSensors()
        {
            SelectedSensorsNames.Clear();

            // A zone with no sensor list leaves the selection empty rather than failing.
            if (ZoneModel == null || ZoneModel.SensorsNames == null)
                return;

            foreach (string sensor in ZoneModel.SensorsNames)
            {
                SelectedSensorsNames.Add( sensor );        
            }
        }

        private void UpdateSelectedDevices()
        {
            SelectedDevicesNames.Clear();

            if (ZoneModel == null || ZoneModel.DevicesNames == null)
                return;

            foreach (string device in ZoneModel.DevicesNames)
            {
                SelectedDevicesNames.Add(device);
            }
        }        

        private void OnRemoveDeviceFromStates(string device)
        {
            // A null or empty name does nothing, so nothing is marked as changed.
            if (String.IsNullOrEmpty(device))
                return;
                       
            foreach (ZoneStateItemViewModel state_vm in ZoneStatesViewModels)
            {
                state_vm.RemoveDevice(device);
            }

            if (SelectedDevicesNames != null)
            {
                SelectedDevicesNames.Remove(device);
            }

            NotifyPropertyChanged("AvailableDevicesNames");
            HasChanges = true;
        }

        private void OnAddThermalState()
        {
            // The new name is derived from the base "State" and the names the existing states
            // already use.
            string state_name = StringUtils.PickNewName(ZoneStatesViewModels.Select(x => x.ZoneStateName), "State");

            // The model creates the state from copies of the current device and sensor selections,
            // so later changes to those collections do not alter its arguments.
            ZoneState state = ZoneModel.AddThermalState(state_name, SelectedDevicesNames.ToList(), SelectedSensorsNames.ToList());

            ZoneStateItemViewModel state_vm = new ZoneStateItemViewModel(state);
            ZoneStatesViewModels.Add(state_vm);

            state_vm.PropertyChanged += new PropertyChangedEventHandler(OnStateViewModelChanged); 

            HasChanges = true;
        }

        private void OnRemoveThermalState(ZoneStateItemViewModel state)
        {
            // Cancel or closing the dialog leaves both the model and the list untouched.
            MessageBoxResult result = MessageBox.Show("Delete thermal state definition?", "Question", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (result != MessageBoxResult.OK)
                return;  

            ZoneModel.ZoneStates.Remove(state.Model);
            ZoneStatesViewModels.Remove(state);

            // Removing a new delegate instance works because delegates compare equal when their
            // target and method match.
            state.PropertyChanged -= new PropertyChangedEventHandler(OnStateViewModelChanged); 

            HasChanges = true;
        }

        private void OnRemoveSensorFromStates(int? sensor_index)
        {
            if (sensor_index == null)
                return;

            foreach (ZoneStateItemViewModel state in ZoneStatesViewModels)
            {
                // The name is read by position before it is removed from the selection. For
                // selected {T1,T2,T3} and index 1, every state drops T2, then the selection
                // becomes {T1,T3}. An index outside the selection makes ElementAt throw
                // ArgumentOutOfRangeException.
                state.RemoveSensorThreshold( SelectedSensorsNames.ElementAt(sensor_index.Value) );
            }
            
            SelectedSensorsNames.RemoveAt(sensor_index.Value);

            NotifyPropertyChanged("AvailableSensorsNames");
            HasChanges = true;            
        }
        #endregion
    }
}
