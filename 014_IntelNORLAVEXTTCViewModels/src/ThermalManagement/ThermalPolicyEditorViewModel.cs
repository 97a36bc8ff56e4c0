/*
 * Edits a thermal management policy through three collections of child editors, one for each
 * sensor, throttle device and zone, which are rebuilt from the model whenever Policy is set. Each
 * child editor is created with callbacks into this class, so it can check names against its
 * siblings and read the characterization's source names. Its rename, state and PropertyChanged
 * events are routed back here. The handlers update the model and then each zone editor, so zones
 * keep referring to the current sensor, device and state names. Dirty state combines a local flag
 * with the children's flags, and Title and the save command's enablement follow it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Models.ThermalManagement;
using Microsoft.Practices.Prism.Commands;

namespace Intel.NORLAVEX.TTC.ViewModels.ThermalManagement
{
    /// <summary>
    /// Editor of an Android-style thermal policy: its sensors, throttle devices and zones, each
    /// through its own editor view model. This view model keeps them consistent: zones list the
    /// policy's sensors and the devices with their states, and follow every rename and removal.
    /// </summary>
    public class ThermalPolicyEditorViewModel : INotifyPropertyChanged, IThermalPolicyViewModel
    {
        #region Fields

        /// <summary>
        /// Backing field of Policy; assign through the property so that the child editors are
        /// rebuilt.
        /// </summary>
        private ThermalManagementPolicy mPolicy;
        private ITransientCharacterization mCharacterization;
        private string mFileName;
        /// <summary>
        /// Covers only changes made at this level (adds, removals, import); HasChanges combines it
        /// with the children's own flags.
        /// </summary>
        private bool mHasChanges;

        #endregion

        #region Constructor

        public ThermalPolicyEditorViewModel(ThermalManagementPolicy policy)
        {
            // The collections must exist before Policy is set at the end, because the setter's
            // BuildEditors clears and fills them.
            Zones = new ObservableCollection<ZoneEditorViewModel>();
            ThrottleDevices = new ObservableCollection<ThrottleDeviceEditorViewModel>();
            Sensors = new ObservableCollection<SensorEditorViewModel>();

            // Save is enabled only while HasChanges is true; OnChangesChanged raises
            // CanExecuteChanged so the command state follows edits and saves.
            SaveCommand = new DelegateCommand(Save, () => HasChanges);
            // Always enabled; a null parameter makes SaveAs ask for a path.
            SaveAsCommand = new DelegateCommand<string>(SaveAs, x => true);
            // The add handlers call into Policy, so these commands need a loaded policy.
            AddZoneCommand = new DelegateCommand(OnAddZone, () => Policy != null);
            // The remove commands need the editor to remove as their parameter.
            RemoveZoneCommand = new DelegateCommand<ZoneEditorViewModel>(OnRemoveZone, x => x != null);
            AddThrottleDeviceCommand = new DelegateCommand(OnAddThrottleDevice, () => Policy != null);
            RemoveThrottleDeviceCommand = new DelegateCommand<ThrottleDeviceEditorViewModel>(OnRemoveThrottleDevice, x => x != null);
            AddSensorCommand = new DelegateCommand(OnAddSensor, () => Policy != null);
            RemoveSensorCommand = new DelegateCommand<SensorEditorViewModel>(OnRemoveSensor, x => x != null);

            // Assigned last and through the property, so BuildEditors runs with the collections
            // and commands already in place.
            Policy = policy;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The view that shows this editor.
        /// </summary>
        public object Owner { get; set; }

        /// <summary>
        /// The policy being edited. Setting it rebuilds every sub-editor.
        /// </summary>
        public ThermalManagementPolicy Policy
        {
            get { return mPolicy; }
            protected set
            {
                mPolicy = value;
                // Editors are rebuilt before PropertyChanged fires, so listeners see collections
                // that already match the new policy; mHasChanges is not touched here.
                BuildEditors();
                NotifyPropertyChanged("Policy");
            }
        }

        public string FileName
        {
            get { return mFileName; }
            set
            {
                // Notifies only on a real change, and also raises Title because Title is derived
                // from the file name.
                if (mFileName != value)
                {
                    mFileName = value;
                    NotifyPropertyChanged("FileName");
                    NotifyPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// The file name, marked with a star while there are unsaved changes.
        /// </summary>
        public string Title
        {
            get
            {
                // For example, a FileName ending in phone.xml gives "phone", or "phone*" while
                // there are changes; an empty FileName gives the fixed default text.
                var name = string.IsNullOrEmpty(FileName) ? "Thermal Management Policy" : Path.GetFileNameWithoutExtension(FileName);
                return HasChanges ? name + "*" : name;
            }
        }

        /// <summary>
        /// True when the policy or any sub-editor has unsaved changes.
        /// </summary>
        public bool HasChanges
        {
            get
            {
                // Computed on each read, so one dirty child makes the whole editor dirty; clearing
                // mHasChanges alone cannot make this false.
                return mHasChanges || Zones.Any(x => x.HasChanges) || ThrottleDevices.Any(x => x.HasChanges) || Sensors.Any(x => x.HasChanges);
            }
            set
            {
                mHasChanges = value;
                // Setting true raises only the local flag. Setting false also clears each zone,
                // device, throttle state and sensor, so that after a save no child keeps the
                // getter true.
                if (!value)
                {
                    foreach (var zone in Zones) zone.HasChanges = false;
                    foreach (var state in ThrottleDevices.SelectMany(x => x.ThrottleStates)) state.HasChanges = false;
                    foreach (var device in ThrottleDevices) device.HasChanges = false;
                    foreach (var sensor in Sensors) sensor.HasChanges = false;
                }
                // Notifies even when the value is unchanged, so Title and the save command are
                // refreshed after every save or edit.
                OnChangesChanged();
            }
        }

        /// <summary>
        /// The characterization whose sources the throttle devices may throttle.
        /// </summary>
        public ITransientCharacterization Characterization
        {
            get { return mCharacterization; }
            set
            {
                mCharacterization = value;
                // Each device editor refreshes its selectable sources, which it reads through the
                // GetCharacterizationSources callback set in CreateDeviceEditor.
                foreach (var device in ThrottleDevices)
                    device.UpdateAvailableSources();
                NotifyPropertyChanged("Characterization");
            }
        }

        public ObservableCollection<ZoneEditorViewModel> Zones { get; protected set; }
        public ObservableCollection<ThrottleDeviceEditorViewModel> ThrottleDevices { get; protected set; }
        public ObservableCollection<SensorEditorViewModel> Sensors { get; protected set; }

        public ICommand SaveCommand { get; protected set; }
        /// <summary>
        /// Saves to the path given as parameter, or to one the user picks.
        /// </summary>
        public ICommand SaveAsCommand { get; protected set; }
        public ICommand AddZoneCommand { get; protected set; }
        public ICommand RemoveZoneCommand { get; protected set; }
        public ICommand AddThrottleDeviceCommand { get; protected set; }
        public ICommand RemoveThrottleDeviceCommand { get; protected set; }
        public ICommand AddSensorCommand { get; protected set; }
        public ICommand RemoveSensorCommand { get; protected set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Same as setting Characterization; with null the device editors get an empty source list
        /// from that callback.
        /// </summary>
        public void UpdateCharacterization(ITransientCharacterization characterization)
        {
            Characterization = characterization;
        }

        /// <summary>
        /// Writes the policy to FileName, asking for a file first when there is none.
        /// </summary>
        public void Save()
        {
            // Without a file name, saving goes through SaveAs(null). That asks for a path, sets
            // FileName and calls back into Save; cancelling the dialog saves nothing.
            if (string.IsNullOrEmpty(FileName))
            {
                SaveAs(null);
                return;
            }

            try
            {
                Policy.SaveModelInstance(new ConfigFile() { Location = FileName });
            }
            catch (Exception ex)
            {
                // The error is shown when a message box service is registered, and rethrown
                // otherwise. Either way the method leaves before clearing HasChanges, so a failed
                // save stays dirty.
                var service = ServiceLocator.Get<Intel.NORLAVEX.Common.Interfaces.IMessageBoxService>();
                if (service == null)
                    throw;
                service.ShowError("Error saving thermal management policy", ex.Message, ex);
                return;
            }

            // Reached only after a successful write; this also clears every child editor's flag.
            HasChanges = false;
        }

        /// <summary>
        /// Replaces the policy by the one read from an Android sensor.xml and throttle.xml.
        /// </summary>
        public void Import(string sensorsXml, string throttleXml)
        {
            // Policy is assigned only after both files load and import, so an exception here
            // leaves the current policy and editors as they were.
            var policy = ThermalPolicyImporter.ImportXML(XDocument.Load(sensorsXml), XDocument.Load(throttleXml));
            Policy = policy;
            // Marks the imported policy as unsaved; FileName is kept as it was.
            HasChanges = true;
        }

        #endregion

        #region Building and wiring the sub-editors

        private void BuildEditors()
        {
            Zones.Clear();
            ThrottleDevices.Clear();
            Sensors.Clear();
            if (Policy == null)
                return;

            // Sensors and devices are built before zones because CreateZoneEditor copies
            // SensorNames() and DevicesAndStates() from these collections; in the reverse order
            // zones would get empty lists.
            foreach (Sensor sensor in Policy.SensorsList)
                Sensors.Add(CreateSensorEditor(sensor));
            foreach (ThrottleDevice device in Policy.ThrottleDevices)
                ThrottleDevices.Add(CreateDeviceEditor(device));
            foreach (Zone zone in Policy.ZonesList)
                Zones.Add(CreateZoneEditor(zone));
        }

        /// <summary>
        /// Returns a new list on each call; zone editors keep such a snapshot, which is why the
        /// sensor handlers reassign SensorsNames.
        /// </summary>
        private List<string> SensorNames()
        {
            return Sensors.Select(x => x.SensorName).ToList();
        }

        /// <summary>
        /// Pairs each device's name, in collection order, with a new collection of its state names.
        /// Every zone editor gets its own copy, so the handlers below update each zone's copy
        /// separately.
        /// </summary>
        private ObservableCollection<KeyValuePair<string, ObservableCollection<string>>> DevicesAndStates()
        {
            return new ObservableCollection<KeyValuePair<string, ObservableCollection<string>>>(
                ThrottleDevices.Select(x => new KeyValuePair<string, ObservableCollection<string>>(
                    x.CDeviceName, new ObservableCollection<string>(x.ThrottleStatesNames()))));
        }

        private SensorEditorViewModel CreateSensorEditor(Sensor sensor)
        {
            // Passed as a delegate, so the editor checks against the current sibling names each
            // time.
            var vm = new SensorEditorViewModel(sensor) { GetUsedSensorsNames = SensorNames };
            vm.NameChanged += OnSensorRenamed;
            vm.PropertyChanged += OnChildPropertyChanged;
            return vm;
        }

        /// <summary>
        /// The events are subscribed before the model is given, because the device editor hands
        /// its StateNameChanged on to each state editor it builds.
        /// </summary>
        private ThrottleDeviceEditorViewModel CreateDeviceEditor(ThrottleDevice device)
        {
            var vm = new ThrottleDeviceEditorViewModel();
            // Both callbacks read the live fields when called, so a later Characterization or an
            // added device is seen without rebuilding this editor.
            vm.GetCharacterizationSources = () => Characterization != null ? Characterization.ThermalSourceNames.ToList() : new List<string>();
            vm.GetUsedDevicesNames = () => ThrottleDevices.Select(x => x.CDeviceName).ToList();
            vm.NameChanged += OnDeviceRenamed;
            // The device comes from the closure rather than from sender, so the rename is looked
            // up under this device's current name.
            vm.StateNameChanged += (sender, args) => OnThrottleStateRenamed(vm, args);
            // State additions and removals are forwarded, with the device and state, to each zone
            // editor present at that moment.
            vm.ThrottleStateAdded += (dev, state) => { foreach (var zone in Zones) zone.OnThrottleStateAddedToSelectedDevice(dev, state); };
            vm.ThrottleStateRemoved += (dev, state) => { foreach (var zone in Zones) zone.OnThrottleStateRemovedFromSelectedDevice(dev, state); };
            vm.PropertyChanged += OnChildPropertyChanged;
            vm.Model = device;
            vm.UpdateAvailableSources();
            return vm;
        }

        private ZoneEditorViewModel CreateZoneEditor(Zone zone)
        {
            // GetUsedZonesNames is live, but SensorsNames and AllDevicesAndStates are copies taken
            // now; the handlers below keep them in step.
            var vm = new ZoneEditorViewModel
            {
                GetUsedZonesNames = () => Zones.Select(x => x.ZoneName).ToList(),
                SensorsNames = SensorNames(),
                AllDevicesAndStates = DevicesAndStates()
            };
            vm.PropertyChanged += OnChildPropertyChanged;
            // Set after the name lists, so those lists are in place when the zone editor receives
            // its model.
            vm.ZoneModel = zone;
            return vm;
        }

        private void OnSensorRenamed(object sender, ObjectRenamedEventArgs args)
        {
            // For each zone, thresholds in the model that name the old sensor are renamed. The
            // selected name is replaced at the same index, so [S0, S1] renamed S1 to CPU becomes
            // [S0, CPU]. The zone then gets a fresh name snapshot before its states are refreshed.
            foreach (var zone in Zones)
            {
                foreach (var state in zone.ZoneModel.ZoneStates)
                    foreach (var pair in state.SensorsThresholds.Where(x => x.Sensor == args.OldName))
                        pair.Sensor = args.NewName;

                var index = zone.SelectedSensorsNames.IndexOf(args.OldName);
                if (index >= 0)
                    zone.SelectedSensorsNames[index] = args.NewName;
                zone.SensorsNames = SensorNames();
                zone.SensorRemovedUpdateZoneStates();
            }
        }

        private void OnDeviceRenamed(object sender, ObjectRenamedEventArgs args)
        {
            // The model is renamed once for all zones; then each zone editor renames its own copy
            // and its state editors reread the device states.
            Policy.RenameDeviceInZones(args);
            foreach (var zone in Zones)
            {
                zone.ThrottleDeviceNameChanged(args.OldName, args.NewName);
                foreach (var state in zone.ZoneStatesViewModels)
                    state.UpdateDevicesStates();
            }
        }

        private void OnThrottleStateRenamed(ThrottleDeviceEditorViewModel device, ObjectRenamedEventArgs args)
        {
            Policy.ThrottleStateNameChanged(device.CDeviceName, args.OldName, args.NewName);
            foreach (var zone in Zones)
            {
                // Single throws when a zone's copy has no entry, or more than one, under the
                // device's current name, so those copies must keep the same device names as
                // ThrottleDevices.
                var states = zone.AllDevicesAndStates.Single(x => x.Key == device.CDeviceName).Value;
                var index = states.IndexOf(args.OldName);
                if (index >= 0)
                    states[index] = args.NewName;
                foreach (var state in zone.ZoneStatesViewModels)
                    state.UpdateDevicesStates();
            }
        }

        private void OnChildPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only HasChanges from a child is forwarded; other child properties do not affect the
            // title or the save command.
            if (args.PropertyName == "HasChanges")
                OnChangesChanged();
        }

        private void OnChangesChanged()
        {
            NotifyPropertyChanged("HasChanges");
            NotifyPropertyChanged("Title");
            (SaveCommand as DelegateCommand).RaiseCanExecuteChanged();
        }

        #endregion

        #region Command handlers

        private void SaveAs(string path)
        {
            // A null path, as passed by Save without a FileName, opens the dialog; if the user
            // cancels, FileName is left unchanged.
            path = path ?? AskSavePath();
            if (path == null)
                return;

            // FileName is set before Save, so Save writes to it instead of returning here; it
            // keeps the new path even if the write fails.
            FileName = path;
            Save();
        }

        private string AskSavePath()
        {
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                Title = "Save Thermal Management Policy As",
                Filter = "Thermal Management Policies|*." + Intel.NORLAVEX.Common.ConfigSettings.ThermalManagementPolicyFileExtension,
                FileName = string.IsNullOrEmpty(FileName) ? "" : Path.GetFileName(FileName)
            };
            // ShowDialog returns a nullable bool; only true counts as confirmation, so closing the
            // dialog gives null.
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        private void OnAddZone()
        {
            // The model creates the zone first, named by PickNewName from the current zone names
            // with the prefix Zone, and the editor wraps the zone it returns.
            var zone = Policy.AddZone(StringUtils.PickNewName(Zones.Select(x => x.ZoneName), "Zone"));
            Zones.Add(CreateZoneEditor(zone));
            HasChanges = true;
        }

        private void OnRemoveZone(ZoneEditorViewModel zone)
        {
            // Unsubscribing keeps a removed editor's later HasChanges from reaching
            // OnChangesChanged.
            Policy.RemoveZone(zone.ZoneModel);
            zone.PropertyChanged -= OnChildPropertyChanged;
            Zones.Remove(zone);
            HasChanges = true;
        }

        private void OnAddThrottleDevice()
        {
            var device = Policy.AddThrottleDevice(StringUtils.PickNewName(ThrottleDevices.Select(x => x.CDeviceName), "Device"));
            ThrottleDevices.Add(CreateDeviceEditor(device));
            // Because each zone holds its own copy of the device list, the new device is appended
            // to every zone with an empty state list, and AvailableDevicesNames is raised.
            foreach (var zone in Zones)
            {
                zone.AllDevicesAndStates.Add(new KeyValuePair<string, ObservableCollection<string>>(device.CDeviceName, new ObservableCollection<string>()));
                zone.NotifyPropertyChanged("AvailableDevicesNames");
            }
            HasChanges = true;
        }

        private void OnRemoveThrottleDevice(ThrottleDeviceEditorViewModel device)
        {
            // The model drops the device before each zone is told about it through the device's
            // model.
            Policy.RemoveThrottleDevice(device.Model);
            foreach (var zone in Zones)
            {
                zone.DeviceRemovedUpdateZone(device.Model);
                zone.NotifyPropertyChanged("AvailableDevicesNames");
            }
            device.PropertyChanged -= OnChildPropertyChanged;
            ThrottleDevices.Remove(device);
            HasChanges = true;
        }

        private void OnAddSensor()
        {
            var sensor = Policy.AddSensor(StringUtils.PickNewName(Sensors.Select(x => x.SensorName), "Sensor"));
            Sensors.Add(CreateSensorEditor(sensor));
            foreach (var zone in Zones)
            {
                zone.SensorsNames = SensorNames();
                zone.NotifyPropertyChanged("AvailableSensorsNames");
            }
            HasChanges = true;
        }

        private void OnRemoveSensor(SensorEditorViewModel sensor)
        {
            Policy.RemoveSensor(sensor.Model);
            sensor.PropertyChanged -= OnChildPropertyChanged;
            Sensors.Remove(sensor);
            foreach (var zone in Zones)
            {
                // The removed editor's SensorName is still readable here; each zone drops it from
                // its selection, then receives a snapshot that no longer contains it.
                zone.SelectedSensorsNames.Remove(sensor.SensorName);
                zone.SensorsNames = SensorNames();
                zone.SensorRemovedUpdateZoneStates();
            }
            HasChanges = true;
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
