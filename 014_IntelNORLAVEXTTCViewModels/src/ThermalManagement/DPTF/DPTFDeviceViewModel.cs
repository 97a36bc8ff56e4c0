/*
 * Wraps a Device model for editing its name, its step count and the sources it throttles, each
 * source wrapped in a DPTFSourceViewModel. Edits are written straight to the model and set
 * HasChanges. A source whose HasChanges turns true marks the device too, while clearing the
 * device's flag clears every source's. Adding or removing a source changes both the model list and
 * the view-model list, then rebuilds AvailableSources as the names from GetCharacterizationSources
 * minus the names already present.
 */
namespace Intel.NORLAVEX.TTC.ViewModels.ThermalManagement.DPTF
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using Intel.NORLAVEX.TTC.Models.ThermalManagement.DPTF;

    /// <summary>
    /// View model of one DPTF device and the characterization sources it throttles.
    /// </summary>
    public class DPTFDeviceViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the names of the characterization's sources.
        /// </summary>
        public delegate List<string> CharacterizationSourcesNames();
        /// <summary>
        /// Set by the owner; while it is null, UpdateAvailableSources leaves AvailableSources
        /// empty.
        /// </summary>
        public CharacterizationSourcesNames GetCharacterizationSources;

        private bool mHasChanges;

        public DPTFDeviceViewModel(Device model)
        {
            Model = model;
            // Each source goes through CreateSourceViewModel so its change events are hooked from
            // the start; AvailableSources stays empty until UpdateAvailableSources runs.
            Sources = new ObservableCollection<DPTFSourceViewModel>(model.Sources.Select(x => CreateSourceViewModel(x)));
            AvailableSources = new ObservableCollection<string>();
        }

        public Device Model { get; protected set; }

        public string Name
        {
            get { return Model.Name; }
            set
            {
                if (Model.Name != value)
                {
                    Model.Name = value;
                    NotifyPropertyChanged("Name");
                    // Only an actual change of name marks the device; assigning the same name does
                    // nothing.
                    HasChanges = true;
                }
            }
        }

        public uint NumberOfSteps
        {
            get { return Model.NumberOfSteps; }
            set
            {
                if (Model.NumberOfSteps != value)
                {
                    Model.NumberOfSteps = value;
                    NotifyPropertyChanged("NumberOfSteps");
                    HasChanges = true;
                }
            }
        }

        public ObservableCollection<DPTFSourceViewModel> Sources { get; protected set; }

        /// <summary>
        /// The characterization sources the device does not throttle yet.
        /// </summary>
        public ObservableCollection<string> AvailableSources { get; protected set; }

        public bool HasChanges
        {
            get { return mHasChanges; }
            set
            {
                if (mHasChanges != value)
                {
                    mHasChanges = value;
                    // Clearing cascades down to every source, whereas setting true leaves the
                    // sources as they are.
                    if (!value)
                    {
                        foreach (var source in Sources)
                            source.HasChanges = false;
                    }
                    NotifyPropertyChanged("HasChanges");
                }
            }
        }

        public void AddSourceToDevice(string source)
        {
            // An empty name, or one the model already lists, is ignored without any change.
            if (string.IsNullOrEmpty(source) || Model.Sources.Any(x => x.Name == source))
                return;

            var model = new Source { Name = source };
            Model.Sources.Add(model);
            Sources.Add(CreateSourceViewModel(model));
            UpdateAvailableSources();
            HasChanges = true;
        }

        /// <summary>
        /// Takes the selected item of the sources list: a source view model or a source name.
        /// </summary>
        public void RemoveSourceFromDevice(object source)
        {
            // A view model is used as given; otherwise the first source whose name equals the
            // given string is taken, and no match returns without change.
            var vm = source as DPTFSourceViewModel ?? Sources.FirstOrDefault(x => x.Name == source as string);
            if (vm == null)
                return;

            Model.Sources.Remove(vm.Model);
            Sources.Remove(vm);
            // Unhooked so that the removed source can no longer mark this device changed.
            vm.PropertyChanged -= OnSourcePropertyChanged;
            UpdateAvailableSources();
            HasChanges = true;
        }

        public void UpdateAvailableSources()
        {
            AvailableSources.Clear();
            if (GetCharacterizationSources == null)
                return;

            // Keeps the order of the delegate's list and drops the names already present;
            // characterization sources A, B and C with source B present give A and C.
            foreach (var name in GetCharacterizationSources().Except(Sources.Select(x => x.Name)))
                AvailableSources.Add(name);
        }

        public override string ToString()
        {
            // Lists show the device by its name.
            return Name;
        }

        private DPTFSourceViewModel CreateSourceViewModel(Source source)
        {
            var vm = new DPTFSourceViewModel() { Model = source };
            vm.PropertyChanged += OnSourcePropertyChanged;
            return vm;
        }

        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a source turning true is passed up; a source clearing its own flag leaves the
            // device's flag set.
            if (e.PropertyName == "HasChanges" && (sender as DPTFSourceViewModel).HasChanges)
                HasChanges = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
