/*
 * Holds an ordered, observable list of power profile segments tied to the chosen
 * characterization's use cases and thermal source names, and copies them back into a definition
 * object that is saved to Filepath. LoadDefinition replaces the list, subscribes to each segment's
 * change events and resets change tracking. Choosing a characterization relinks every segment to
 * its sources and use cases. When a segment's SelectedUseCase changes, the handler applies that
 * use case while the segment is unsubscribed. Adding and removing keep subscriptions and tracking
 * in step with the list and set HasChanges, which also refreshes Title.
 */
namespace Intel.NORLAVEX.TTC.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows.Input;

    using Intel.NORLAVEX.Common.Commands;
    using Intel.NORLAVEX.Common.Models;
    using Intel.NORLAVEX.Common.Utilities;
    using Intel.NORLAVEX.Common.ViewModels;
    using Intel.NORLAVEX.TTC.Interfaces.Characterization;
    using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;
    using Intel.NORLAVEX.TTC.Models;
    using Intel.NORLAVEX.TTC.Models.PowerProfile;

    /// <summary>
    /// Editor of a power profile definition: a sequence of segments, each a use case of the
    /// characterization held for a duration (or repeated as a duty cycle) with the values of its
    /// sources. It saves the definition.
    /// </summary>
    public class PowerProfileEditorViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Starts as an empty definition so Save has an object to fill before any load;
        /// LoadDefinition replaces it.
        /// </summary>
        private PowerProfileDefinition _Definition = new PowerProfileDefinition();
        private ConfigFile _SelectedCharacterization;
        private ITransientCharacterization _Characterization;
        /// <summary>
        /// Never null: it becomes an empty list when there is no characterization, so Relink and
        /// DoAddSegment can call FirstOrDefault on it directly.
        /// </summary>
        private List<IPowerProfileUseCase> _UseCases = new List<IPowerProfileUseCase>();
        private PowerProfileSegment _SelectedSegment;
        private string _ProfileName;

        #endregion

        public PowerProfileEditorViewModel()
        {
            Segments = new ObservableCollection<PowerProfileSegment>();
            // Add is enabled only with a characterization, because DoAddSegment reads its
            // ThermalSourceNames without a null check.
            AddSegmentCommand = new DelegateCommand(DoAddSegment, param => _Characterization != null);
            // Remove acts on the segment passed as parameter, falling back to the selection, and
            // is enabled only when one of them exists.
            RemoveSegmentCommand = new DelegateCommand(DoRemoveSegment, param => (param as PowerProfileSegment ?? SelectedSegment) != null);
            SaveCommand = new DelegateCommand(param => Save(), param => HasChanges);
            // Listening to its own notifications lets Title, which depends on HasChanges, be
            // raised whenever HasChanges is.
            PropertyChanged += OnOwnPropertyChanged;
        }

        #region Properties

        /// <summary>
        /// The definition file edited.
        /// </summary>
        [IgnoreChanges]
        public string Filepath { get; set; }

        [IgnoreChanges]
        public string ProfileName
        {
            get { return _ProfileName; }
            set
            {
                if (_ProfileName != value)
                {
                    _ProfileName = value;
                    NotifyPropertyChanged("ProfileName");
                    // Title includes the name, so it is raised too.
                    NotifyPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// Whether the page shows the characterization choice.
        /// </summary>
        [IgnoreChanges]
        public bool ShowCharacterization { get; set; }

        /// <summary>
        /// The name, marked with a star while there are unsaved changes.
        /// </summary>
        [IgnoreChanges]
        public string Title
        {
            get { return (ProfileName ?? "Power Profile") + (HasChanges ? "*" : ""); }
        }

        /// <summary>
        /// The characterization whose use cases and sources the segments use. Setting it relinks
        /// every segment to it.
        /// </summary>
        public ConfigFile SelectedCharacterization
        {
            get { return _SelectedCharacterization; }
            set
            {
                // There is no equality check, so assigning the same characterization again still
                // relinks every segment; null leaves no characterization and an empty use case
                // list.
                _SelectedCharacterization = value;
                _Characterization = value != null ? value.GetCharacterization() : null;
                _UseCases = _Characterization != null ? _Characterization.GetPowerProfileUseCases() : new List<IPowerProfileUseCase>();
                // Each segment gets the new source names and has its use case looked up again by
                // name.
                foreach (var segment in Segments)
                    Relink(segment);
                NotifyPropertyChanged("SelectedCharacterization");
                NotifyPropertyChanged("UseCases");
            }
        }

        [IgnoreChanges]
        public List<IPowerProfileUseCase> UseCases
        {
            get { return _UseCases; }
        }

        public ObservableCollection<PowerProfileSegment> Segments { get; protected set; }

        [IgnoreChanges]
        public PowerProfileSegment SelectedSegment
        {
            get { return _SelectedSegment; }
            set
            {
                if (_SelectedSegment != value)
                {
                    _SelectedSegment = value;
                    NotifyPropertyChanged("SelectedSegment");
                }
            }
        }

        public ICommand AddSegmentCommand { get; protected set; }
        public ICommand RemoveSegmentCommand { get; protected set; }
        public ICommand SaveCommand { get; protected set; }

        #endregion

        #region Public methods

        public override void Refresh()
        {
        }

        /// <summary>
        /// Reads the definition at path against the selected characterization.
        /// </summary>
        public void LoadDefinition(string path)
        {
            // Old segments are unsubscribed before the clear so discarded segments no longer call
            // the handler.
            foreach (var segment in Segments)
                segment.PropertyChanged -= OnSegmentPropertyChanged;
            Segments.Clear();

            // With a characterization the file is loaded against it; without one it is
            // deserialized from XML as it stands.
            _Definition = _Characterization != null
                ? PowerProfileDefinition.Load(path, _Characterization)
                : SerializationUtilities.XmlDeserialize<PowerProfileDefinition>(File.ReadAllText(path));
            foreach (PowerProfileSegment segment in _Definition.PowerProfileSegments)
            {
                segment.PropertyChanged += OnSegmentPropertyChanged;
                Segments.Add(segment);
            }
            // Null when the definition has no segments.
            SelectedSegment = Segments.FirstOrDefault();

            // If tracking is already on, only the new segments are registered; otherwise full
            // tracking is enabled. ClearHasChanges runs afterwards so loading does not count as an
            // edit.
            if (TrackingEnabled)
                ObservableObject.EnableTracking(Segments, this);
            else
                EnableTracking();
            ClearHasChanges();
        }

        /// <summary>
        /// Writes the definition to Filepath.
        /// </summary>
        public void Save()
        {
            // The definition receives the segments in their current list order.
            _Definition.PowerProfileSegments = Segments.Cast<IPowerProfileSegment>().ToList();
            _Definition.SelectedCharacterizationName = SelectedCharacterization != null ? SelectedCharacterization.Name : null;
            try
            {
                _Definition.Save(Filepath);
            }
            catch (Exception ex)
            {
                // On failure the return skips ClearHasChanges, so HasChanges and the star in Title
                // stay set.
                ShowError("Error saving power profile", ex.Message, ex);
                return;
            }
            ClearHasChanges();
        }

        #endregion

        #region Protected and private methods

        protected override void DoLoad()
        {
        }

        protected override void EnableChildTracking()
        {
            EnableChildTracking(Segments);
        }

        private void OnOwnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HasChanges")
                NotifyPropertyChanged("Title");
        }

        /// <summary>
        /// A segment given a new use case takes that use case's sources and values.
        /// </summary>
        private void OnSegmentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedUseCase")
            {
                // Only PowerProfileSegment instances are subscribed to this handler, so the cast
                // holds.
                var segment = (PowerProfileSegment)sender;
                // Unsubscribing around ApplyUseCase means any SelectedUseCase notification raised
                // while applying does not re-enter this handler.
                segment.PropertyChanged -= OnSegmentPropertyChanged;
                segment.ApplyUseCase(segment.SelectedUseCase);
                segment.PropertyChanged += OnSegmentPropertyChanged;
            }
        }

        private void Relink(PowerProfileSegment segment)
        {
            segment.ResetSources(_Characterization != null ? _Characterization.ThermalSourceNames : new List<string>());
            // The use case is matched by SelectedUseCaseName; when no use case has that name, null
            // is passed.
            segment.UpdateUseCase(_UseCases.FirstOrDefault(x => x.Name == segment.SelectedUseCaseName));
        }

        /// <summary>
        /// Appends a segment of the first use case, 60 s long, after the selected one.
        /// </summary>
        private void DoAddSegment(object param)
        {
            var segment = new PowerProfileSegment { Duration = 60 };
            segment.ResetSources(_Characterization.ThermalSourceNames);
            segment.ApplyUseCase(_UseCases.FirstOrDefault());
            segment.PropertyChanged += OnSegmentPropertyChanged;

            // With three segments and the second selected (index 1), the new one goes in at index
            // 2; with nothing selected it is appended at index 3.
            var index = SelectedSegment != null ? Segments.IndexOf(SelectedSegment) + 1 : Segments.Count;
            Segments.Insert(index, segment);
            // The new segment is registered for tracking on its own, since it was not part of the
            // set tracked at load.
            ObservableObject.EnableTracking(new[] { segment }, this);
            SelectedSegment = segment;
            HasChanges = true;
        }

        private void DoRemoveSegment(object param)
        {
            var segment = param as PowerProfileSegment ?? SelectedSegment;
            if (segment == null)
                return;

            segment.PropertyChanged -= OnSegmentPropertyChanged;
            ObservableObject.DisableTracking(new[] { segment }, this);
            Segments.Remove(segment);
            // The selection moves to the first remaining segment, or to null once the list is
            // empty.
            SelectedSegment = Segments.FirstOrDefault();
            HasChanges = true;
        }

        #endregion
    }
}
