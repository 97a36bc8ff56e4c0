/*
 * Builds view models for a DPTFThermalPolicy's devices and thermal relationships and keeps the
 * model lists and the view-model collections in step on every add and remove. Change flags flow
 * upward: child HasChanges notifications re-announce HasChanges and Title and re-evaluate
 * SaveCommand. Setting Characterization refreshes each device's available sources and the
 * available sensors. Device additions, removals and renames are pushed to every relationship so
 * their device choices stay current. Save writes the policy to FileName and clears every change
 * flag only when the write succeeds.
 */
namespace Intel.NORLAVEX.TTC.ViewModels.ThermalManagement.DPTF
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows.Input;
    using Intel.NORLAVEX.Common.Interfaces;
    using Intel.NORLAVEX.Common.Models;
    using Intel.NORLAVEX.Common.Utilities;
    using Intel.NORLAVEX.TTC.Interfaces.Characterization;
    using Intel.NORLAVEX.TTC.Models.ThermalManagement.DPTF;
    using Microsoft.Practices.Prism.Commands;

    /// <summary>
    /// Editor of a DPTF passive policy: its devices and, per sensor, the thermal relationship
    /// that orders the devices by priority.
    /// </summary>
    public class DPTFPolicyViewModel : INotifyPropertyChanged, IThermalPolicyViewModel
    {
        #region Fields

        /// <summary>
        /// The device delegates read this at call time, so they always see the current
        /// characterization.
        /// </summary>
        private ITransientCharacterization mCharacterization;
        private string mFileName;
        private bool mHasChanges;

        #endregion

        public DPTFPolicyViewModel(DPTFThermalPolicy policy)
        {
            Policy = policy;
            AvailableSensors = new ObservableCollection<string>();

            // Devices must exist before the relationships are built, because
            // CreateRelationshipViewModel hands this collection to each relationship as
            // PolicyDevices.
            Devices = new ObservableCollection<DPTFDeviceViewModel>(Policy.Devices.Select(x => CreateDeviceViewModel(x)));
            ThermalRelationships = new ObservableCollection<DPTFThermalRelationshipViewModel>(Policy.ThermalRelationships.Select(x => CreateRelationshipViewModel(x)));

            // Save is enabled only while HasChanges is true; OnChangesChanged re-evaluates this.
            SaveCommand = new DelegateCommand(Save, () => HasChanges);
            AddDeviceCommand = new DelegateCommand(OnAddDevice, () => true);
            // Removing needs a selected device; a null argument disables the command.
            RemoveDeviceCommand = new DelegateCommand<DPTFDeviceViewModel>(OnRemoveDevice, x => x != null);
        }

        #region Properties

        public DPTFThermalPolicy Policy { get; protected set; }

        /// <summary>
        /// Shows the errors of a failed save.
        /// </summary>
        public IMessageBoxService MessageBoxService { get; set; }

        public string FileName
        {
            get { return mFileName; }
            set
            {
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
                // Falls back to a fixed title when no file is set; a FileName of
                // policies/cooling.xml gives cooling, and cooling* while there are unsaved
                // changes.
                var name = string.IsNullOrEmpty(FileName) ? "DPTF Thermal Policy" : Path.GetFileNameWithoutExtension(FileName);
                return HasChanges ? name + "*" : name;
            }
        }

        public bool HasChanges
        {
            // True if the policy's own flag or any child's flag is set, so a child's edit shows
            // here without setting mHasChanges.
            get { return mHasChanges || Devices.Any(x => x.HasChanges) || ThermalRelationships.Any(x => x.HasChanges); }
            set
            {
                // Setting true leaves the children untouched; setting false clears them all so the
                // getter turns false, and the notifications run even when the value is unchanged.
                mHasChanges = value;
                if (!value)
                {
                    foreach (var device in Devices) device.HasChanges = false;
                    foreach (var relationship in ThermalRelationships) relationship.HasChanges = false;
                }
                OnChangesChanged();
            }
        }

        /// <summary>
        /// The characterization whose sensors and sources the policy refers to.
        /// </summary>
        public ITransientCharacterization Characterization
        {
            get { return mCharacterization; }
            set
            {
                mCharacterization = value;
                // The field is set first because the device delegates and UpdateAvailableSensors
                // read it.
                foreach (var device in Devices)
                    device.UpdateAvailableSources();
                UpdateAvailableSensors();
                NotifyPropertyChanged("Characterization");
            }
        }

        public ObservableCollection<DPTFDeviceViewModel> Devices { get; protected set; }

        public ObservableCollection<DPTFThermalRelationshipViewModel> ThermalRelationships { get; protected set; }

        /// <summary>
        /// The characterization's sensors that have no thermal relationship yet.
        /// </summary>
        public ObservableCollection<string> AvailableSensors { get; protected set; }

        public ICommand SaveCommand { get; protected set; }
        public ICommand AddDeviceCommand { get; protected set; }
        public ICommand RemoveDeviceCommand { get; protected set; }

        #endregion

        #region Public methods

        public void UpdateCharacterization(ITransientCharacterization characterization)
        {
            Characterization = characterization;
        }

        /// <summary>
        /// Adds a thermal relationship for the sensor.
        /// </summary>
        public void AddSensor(string sensor)
        {
            // An empty name, or a sensor that already has a relationship, is ignored without any
            // change.
            if (string.IsNullOrEmpty(sensor) || Policy.ThermalRelationships.Any(x => x.Sensor.Name == sensor))
                return;

            var relationship = new ThermalRelationship();
            relationship.Sensor.Name = sensor;
            Policy.ThermalRelationships.Add(relationship);
            ThermalRelationships.Add(CreateRelationshipViewModel(relationship));
            UpdateAvailableSensors();
            HasChanges = true;
        }

        /// <summary>
        /// Writes the policy to FileName.
        /// </summary>
        public void Save()
        {
            try
            {
                // Writes the XML from Policy.ToXml to the FileName location.
                new ConfigFile() { Location = FileName, ModelInstance = Policy }.SaveContents(Policy.ToXml());
            }
            catch (Exception ex)
            {
                // Without a MessageBoxService the error reaches the caller; with one it is shown,
                // and in both cases the change flags stay set so the save can be retried.
                if (MessageBoxService == null)
                    throw;
                MessageBoxService.ShowError("Error saving thermal management policy", ex.Message, ex);
                return;
            }

            // Reached only when the write succeeded.
            HasChanges = false;
        }

        #endregion

        #region Private methods

        private void UpdateAvailableSensors()
        {
            AvailableSensors.Clear();
            if (Characterization == null)
                return;

            // The characterization's sensors, minus those that already have a relationship.
            foreach (var sensor in Characterization.ThermalSensorNames.Except(Policy.ThermalRelationships.Select(x => x.Sensor.Name)))
                AvailableSensors.Add(sensor);
        }

        private DPTFDeviceViewModel CreateDeviceViewModel(Device device)
        {
            var vm = new DPTFDeviceViewModel(device)
            {
                GetCharacterizationSources = () => Characterization != null ? Characterization.ThermalSourceNames.ToList() : new List<string>()
            };
            vm.PropertyChanged += OnChildPropertyChanged;
            // First fill of the device's source choices.
            vm.UpdateAvailableSources();
            return vm;
        }

        /// <summary>
        /// The relationship's devices are the policy's, so they are given before its model.
        /// </summary>
        private DPTFThermalRelationshipViewModel CreateRelationshipViewModel(ThermalRelationship relationship)
        {
            var vm = new DPTFThermalRelationshipViewModel
            {
                PolicyDevices = Devices,
                GetDevicesNames = () => Devices.Select(x => x.Name).ToList()
            };
            vm.Model = relationship;
            // With the model set, the relationship can compute which of the policy's devices it
            // can still take.
            vm.UpdateAvailableDevices();
            vm.SensorRemoved += OnSensorRemoved;
            // When a device leaves one relationship, every relationship, the sender included,
            // recomputes its device choices.
            vm.DeviceRemovedWorkaround += () => { foreach (var other in ThermalRelationships) other.UpdateAvailableDevices(); };
            vm.PropertyChanged += OnChildPropertyChanged;
            return vm;
        }

        private void OnSensorRemoved(DPTFThermalRelationshipViewModel vm)
        {
            // Mirrors AddSensor: the sensor drops out of the model and the view, then shows up
            // again in AvailableSensors.
            Policy.ThermalRelationships.Remove(vm.Model);
            ThermalRelationships.Remove(vm);
            vm.PropertyChanged -= OnChildPropertyChanged;
            UpdateAvailableSensors();
            HasChanges = true;
        }

        private void OnAddDevice()
        {
            // The name comes from StringUtils.PickNewName, given the existing device names and the
            // base "Device".
            var device = new Device { Name = StringUtils.PickNewName(Devices.Select(x => x.Name), "Device") };
            Policy.Devices.Add(device);
            Devices.Add(CreateDeviceViewModel(device));
            foreach (var relationship in ThermalRelationships)
                relationship.UpdateAvailableDevices();
            HasChanges = true;
        }

        /// <summary>
        /// The relationships drop the device themselves when it leaves Devices.
        /// </summary>
        private void OnRemoveDevice(DPTFDeviceViewModel device)
        {
            // The relationships are refreshed after both lists lose the device.
            Policy.Devices.Remove(device.Model);
            Devices.Remove(device);
            device.PropertyChanged -= OnChildPropertyChanged;
            foreach (var relationship in ThermalRelationships)
                relationship.UpdateAvailableDevices();
            HasChanges = true;
        }

        /// <summary>
        /// A renamed device is renamed in the relationships that list it.
        /// </summary>
        private void OnChildPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "HasChanges")
                OnChangesChanged();
            // Only relationships that have the renamed device in one of their priority groups
            // rebuild their model.
            if (args.PropertyName == "Name")
                foreach (var relationship in ThermalRelationships.Where(x => x.DevicesByPriority.Any(d => d.Devices.Contains(sender as DPTFDeviceViewModel))))
                    relationship.UpdateModel();
        }

        private void OnChangesChanged()
        {
            NotifyPropertyChanged("HasChanges");
            NotifyPropertyChanged("Title");
            // SaveCommand is assigned last in the constructor, so a change raised while the
            // collections are being built would find it null.
            if (SaveCommand != null)
                (SaveCommand as DelegateCommand).RaiseCanExecuteChanged();
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
