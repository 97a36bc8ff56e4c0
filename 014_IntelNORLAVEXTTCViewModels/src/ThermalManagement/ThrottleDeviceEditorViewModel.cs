/*
 * Edits one throttle device: it wraps a ThrottleDevice model and keeps a ThrottleStateViewModel
 * for each of its states, plus the list of characterization sources the device throttles.
 * Assigning Model rebuilds the state view-models and the selected sources from the model. Adding
 * or removing a source at device level repeats the change on every state, so all states keep the
 * same source set. The host supplies delegates that return live lists of characterization sources
 * and of used device names. Events report added and removed states and renames, and every edit
 * sets HasChanges. EffectedSourceViewModel wraps a single affected source with change
 * notification.
 */
using Intel.NORLAVEX.TTC.Interfaces;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.TTC.Models.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
using Intel.NORLAVEX.TTC.Models.ThermalManagement;
using System.Windows.Data;

namespace Intel.NORLAVEX.TTC.ViewModels.ThermalManagement
{
    public class ThrottleDeviceEditorViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Method for feching a live list of characterization sources' names
        /// </summary>
        public delegate List<string> CharacterizationSourcesNames();
        /// <summary>
        /// When left null, UpdateAvailableSources leaves AvailableSources empty.
        /// </summary>
        public CharacterizationSourcesNames GetCharacterizationSources;

        #region State functionality

        /// <summary>
        /// Handlers receive the device's current CDeviceName and the state's name.
        /// </summary>
        public delegate void StatesChangedEventHandler(string device, string state);

        /// <summary>
        /// Event triggered when a new state is added to the device.
        /// </summary>
        public event StatesChangedEventHandler ThrottleStateAdded;

        /// <summary>
        /// Event triggered when a new state is removed from the device.
        /// </summary>
        public event StatesChangedEventHandler ThrottleStateRemoved;

        /// <summary>
        /// Event signaling that a device has been renamed
        /// </summary>
        public event NameChangedEventHandler NameChanged;

        /// <summary>
        /// Event signaling that a state has been renamed
        /// </summary>
        public event ObjectRenamedHandler StateNameChanged;

        /// <summary>
        /// Command to execute when adding a new state.
        /// </summary>
        public ICommand AddThrottleStateCommand { get; protected set; }

        /// <summary>
        /// Command to execute when removing a state.
        /// </summary>
        public ICommand RemoveThrottleStateCommand { get; protected set; }

        private ThrottleDevice mThrottleDevice;
        /// <summary>
        /// The model that this instance of the viewmodel is dealing with.
        /// </summary>
        public ThrottleDevice Model
        {
            get { return mThrottleDevice; }
            // Setting Model does not reset HasChanges or refresh AvailableSources.
            // UpdateSelectedSources can throw after mThrottleDevice and ThrottleStates have
            // already been replaced.
            set
            {
                if (value != mThrottleDevice)
                {
                    mThrottleDevice = value;
                    UpdateThrottleStates();
                    UpdateSelectedSources();
                    // A null property name tells WPF bindings that every property changed, so
                    // CDeviceName and the two path properties re-read the new model.
                    NotifyPropertyChanged(null);
                }
            }
        }

        private bool mHasChanges;
        /// <summary>
        /// True if the editor has unsaved changes.
        /// </summary>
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

        /// <summary>
        /// The list of L1 viewmodels for the throttle states
        /// </summary>
        public ObservableCollection<ThrottleStateViewModel> ThrottleStates { get; set; }

        /// <summary>
        /// Delegate for fetching a list of use device names
        /// </summary>
        /// <returns>the list of device names</returns>
        public delegate List<string> UsedDevicesNames();
        /// <summary>
        /// Read by DevicesNamesAlreadyTaken; when it is null, that property returns null.
        /// </summary>
        public UsedDevicesNames GetUsedDevicesNames;

        /// <summary>
        /// Builds a new list on each read, so changing the result does not touch ThrottleStates.
        /// </summary>
        public List<String> StatesNamesAlreadyTaken => ThrottleStates.Select(x => x.ThrottleStateName).ToList();

        #endregion

        #region Characterization source functionality

        /// <summary>
        /// List of sources that are already attached to the device. (The ones we are currently throttling)
        /// </summary>
        public ObservableCollection<string> SelectedSources { get; set; }

        /// <summary>
        /// Available sources for throttling
        /// </summary>
        public ObservableCollection<string> AvailableSources { get; set; }

        #endregion

        #region Properties

        public string CDeviceName
        {
            get { return (Model != null) ? Model.CDeviceName : null; }
            set
            {
                // With no Model the setter does nothing. An equal value also does nothing, so no
                // rename event fires.
                if (Model != null && Model.CDeviceName != value)
                {
                    var oldName = Model.CDeviceName;
                    Model.CDeviceName = value;
                    NotifyPropertyChanged("CDeviceName");
                    HasChanges = true;

                    // Raised after the model holds the new name; the sender is the model, and the
                    // args carry the old and new names.
                    if (NameChanged != null)
                    {
                        NameChanged(Model, new ObjectRenamedEventArgs(oldName, value));
                    }
                }
            }
        }

        public string CDeviceClassPath
        {
            get { return (Model != null) ? Model.CDeviceClassPath : null; }
            set
            {
                if (Model != null && Model.CDeviceClassPath != value)
                {
                    Model.CDeviceClassPath = value;
                    NotifyPropertyChanged("CDeviceClassPath");
                    HasChanges = true;
                }
            }
        }

        public string CDeviceThrottlePath
        {
            get { return (Model != null) ? Model.CDeviceThrottlePath : null; }
            set
            {
                if (Model != null && Model.CDeviceThrottlePath != value)
                {
                    Model.CDeviceThrottlePath = value;
                    NotifyPropertyChanged("CDeviceThrottlePath");
                    HasChanges = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// The host's list minus this device's own name, so the current name does not count as
        /// taken by itself. For example, a host list of [CPU, GPU] with CDeviceName GPU gives
        /// [CPU]. List.Remove drops only the first match, and it does so on the list the delegate
        /// returned.
        /// </summary>
        public List<String> DevicesNamesAlreadyTaken
        {
            get
            {
                if(GetUsedDevicesNames == null)
                {
                    return null;
                }

                var names = GetUsedDevicesNames();
                names.Remove(CDeviceName);
                return names;
            }
        }

        public ThrottleDeviceEditorViewModel()
        {
            // Both commands can always execute.
            AddThrottleStateCommand = new DelegateCommand(OnAddThrottleState, () => true);
            // The command parameter is the state view-model to remove.
            RemoveThrottleStateCommand = new DelegateCommand<ThrottleStateViewModel>(OnRemoveThrottleState, x => true);

            ThrottleStates = new ObservableCollection<ThrottleStateViewModel>();
            SelectedSources = new ObservableCollection<string>();
            AvailableSources = new ObservableCollection<string>();
        }

        #region State functionality

        /// <summary>
        /// Handler for adding a new state.
        /// </summary>
        private void OnAddThrottleState()
        {
            // The existing state names and the base "State" go to StringUtils.PickNewName to
            // produce the new state's name.
            var names = ThrottleStates.Select(x => x.ThrottleStateName);
            var name = StringUtils.PickNewName(names, "State");
            var state = new ThrottleState() { ThrottleStateName = name };
            var vm = new ThrottleStateViewModel(state);
            // The new state gets every currently selected source, so its source set matches the
            // other states, as UpdateSelectedSources requires. Each source enters the state's
            // model with the default MaxPower.
            foreach (var source in SelectedSources)
            {
                vm.AddSource(source);
            }

            Model.ThrottleStates.Add(state);
            ThrottleStates.Add(vm);
            // Changes in the state mark the device as changed. Adding the StateNameChanged event
            // field captures the handlers attached at this moment; handlers attached to the device
            // later are not reached through this state.
            vm.PropertyChanged += OnThrottleStatePropertyChanged;
            vm.NameChanged += StateNameChanged;

            // The rename duplicate check in the state always sees the device's current state list.
            vm.GetThrottleStatesNames = () =>
            {
                return ThrottleStatesNames();
            };

            if(ThrottleStateAdded != null)
            {
                ThrottleStateAdded(CDeviceName, state.ThrottleStateName);
            }

            HasChanges = true;
        }

        /// <summary>
        /// Handler for removing a new state.
        /// </summary>
        /// <param name="state"></param>
        private void OnRemoveThrottleState(ThrottleStateViewModel state)
        {

            // The view-model list is rebuilt from the model, not trimmed, so the remaining states
            // get new view-model instances. The removed view-model must be non-null; its name is
            // still read for the event after removal.
            Model.ThrottleStates.Remove(state.ThrottleState);
            state.PropertyChanged -= OnThrottleStatePropertyChanged;
            state.NameChanged -= StateNameChanged;

            UpdateThrottleStates();
            if(ThrottleStateRemoved != null)
            {
                ThrottleStateRemoved(CDeviceName, state.ThrottleStateName);
            }

            HasChanges = true;
        }

        /// <summary>
        /// Returns a fresh list, so ThrottleStateViewModel can drop its own name from it without
        /// side effects.
        /// </summary>
        public List<string> ThrottleStatesNames()
        {
            return ThrottleStates.Select(x => x.ThrottleStateName).ToList();
        }

        /// <summary>
        /// Unlike OnRemoveThrottleState, this removes only the matching view-model, and the other
        /// view-models keep their identity. The removed event fires even if no view-model wrapped
        /// the state.
        /// </summary>
        public void RemoveThrottleState(ThrottleState state)
        {
            // Works on the model list and the matching view-model. Refreshing its default collection
            // view makes controls bound to Model.ThrottleStates re-read it.
            Model.ThrottleStates.Remove(state);
            var stateVm = ThrottleStates.FirstOrDefault(x => x.ThrottleState == state);
            if (stateVm != null)
            {
                stateVm.PropertyChanged -= OnThrottleStatePropertyChanged;
                stateVm.NameChanged -= StateNameChanged;
                ThrottleStates.Remove(stateVm);
            }
            if(ThrottleStateRemoved != null)
            {
                ThrottleStateRemoved(CDeviceName, state.ThrottleStateName);
            }

            var view = CollectionViewSource.GetDefaultView(Model.ThrottleStates);
            if(view != null)
            {
                view.Refresh();
            }
            HasChanges = true;
        }
        #endregion

        /// <summary>
        /// Adds a source to this device. source must be an existing characterization source
        /// </summary>
        /// <param name="source">The source to add</param>
        public void AddSourceToDevice(string source)
        {
            if (Model == null)
            {
                return;
            }

            foreach (var state in ThrottleStates)
            {
                state.AddSource(source);
            }

            SelectedSources.Add(source);
        }

        /// <summary>
        /// Removes a source from the given device. Source must be an existing characterization source and already added to the device
        /// </summary>
        /// <param name="source">The source to remove</param>
        public void RemoveSourceFromDevice(string source)
        {
            if (Model == null)
            {
                return;
            }

            foreach (var state in ThrottleStates)
            {
                state.RemoveSource(source);
            }

            SelectedSources.Remove(source);
        }

        /// <summary>
        /// Clearing first means a null delegate leaves an empty list. Except is set-based, so the
        /// result is also free of duplicates: for sources [A, B, C, A] with [B] selected, the
        /// result is [A, C].
        /// </summary>
        public void UpdateAvailableSources()
        {
            AvailableSources.Clear();
            if (GetCharacterizationSources == null)
                return;

            var available = GetCharacterizationSources().Except(SelectedSources).ToList();
            foreach (var source in available)
            {
                AvailableSources.Add(source);
            }
        }

        /// <summary>
        /// Rebuilds from the model. Each new view-model gets the change and rename hooks and the
        /// callback for the current state names.
        /// </summary>
        private void UpdateThrottleStates()
        {
            ThrottleStates.Clear();
            if (Model == null)
            {
                return;
            }

            foreach (var state in Model.ThrottleStates)
            {
                var vm = new ThrottleStateViewModel(state as ThrottleState);
                vm.PropertyChanged += OnThrottleStatePropertyChanged;
                vm.NameChanged += StateNameChanged;
                vm.GetThrottleStatesNames = () =>
                {
                    return ThrottleStatesNames();
                };
                ThrottleStates.Add(vm);
            }
        }

        /// <summary>
        /// The first state's source names are the reference, and every state must match them under
        /// StringUtils.CompareLists, or an exception is thrown. With no model or no states, the
        /// selection stays empty.
        /// </summary>
        private void UpdateSelectedSources()
        {
            SelectedSources.Clear();
            if (Model == null)
            {
                return;
            }

            var someState = Model.ThrottleStates.FirstOrDefault() as ThrottleState;
            if (someState == null)
            {
                return;
            }

            var srcNames = someState.AffectedSources.Select(x => x.Source).ToList();

            foreach (var state in Model.ThrottleStates)
            {
                var throttleState = state as ThrottleState;
                if (!StringUtils.CompareLists(throttleState.AffectedSources.Select(x => x.Source).ToList(), srcNames))
                {
                    throw new Exception("Some of the throttle states have a different set of affected sources");
                }
            }

            // The selection follows the first state's source order.
            foreach (var src in someState.AffectedSources)
            {
                SelectedSources.Add(src.Source);
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Any property change of a state, including its own HasChanges, marks the device as
        /// changed.
        /// </summary>
        private void OnThrottleStatePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            HasChanges = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string name)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }

    /// <summary>
    /// Writes go straight into the wrapped EffectedSource and are announced through
    /// PropertyChanged. The class keeps no HasChanges of its own; ThrottleStateViewModel reacts
    /// only to MaxPower. Equals skips writes that would not change the value.
    /// </summary>
    public class EffectedSourceViewModel : INotifyPropertyChanged
    {
        private EffectedSource _EffectedSource;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Name of the source
        /// </summary>
        public string Source
        {
            get { return _EffectedSource.Source; }
            set
            {
                if (!Equals(value, _EffectedSource.Source))
                {
                    _EffectedSource.Source = value;
                    NotifyPropertyChanged("Source");
                }
            }
        }

        /// <summary>
        /// The Maximum Power limit observed across all Trace Points in Trace File
        /// </summary>
        public double MaxPower
        {
            get { return _EffectedSource.MaxPower; }
            set
            {
                if (!Equals(value, _EffectedSource.MaxPower))
                {
                    _EffectedSource.MaxPower = value;
                    NotifyPropertyChanged("MaxPower");
                }
            }
        }

        /// <summary>
        /// The model this VM is representing
        /// </summary>
        public EffectedSource Model
        {
            get { return _EffectedSource; }
        }

        public EffectedSourceViewModel(EffectedSource source)
        {
            _EffectedSource = source;
        }

        protected void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
