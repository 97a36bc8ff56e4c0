/*
 * Edits one throttle state: it wraps a ThrottleState and mirrors its affected sources as
 * EffectedSourceViewModel items. A rename is checked against the other states' names, obtained
 * through the GetThrottleStatesNames callback, and against a format rule. A successful rename
 * raises NameChanged. Adding or removing a source updates the model list and the view-model list
 * together. HasChanges turns true on these edits and when a child source's MaxPower changes; the
 * owning editor watches PropertyChanged to follow it.
 */
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
using Intel.NORLAVEX.TTC.Models.Characterization;
using Intel.NORLAVEX.TTC.Models.ThermalManagement;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace Intel.NORLAVEX.TTC.ViewModels.ThermalManagement
{
    public class ThrottleStateViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// MaxPower given to each source added through AddSource.
        /// </summary>
        private const double _DefaultMaxPower = 1.0;

        /// <summary>
        /// Event triggered when the name of this state has been changed.
        /// </summary>
        public event ObjectRenamedHandler NameChanged;

        /// <summary>
        /// AffectedSources must exist before ThrottleState is assigned, because that setter calls
        /// UpdateSources, which clears the collection.
        /// </summary>
        public ThrottleStateViewModel(ThrottleState model)
        {
            AffectedSources = new ObservableCollection<EffectedSourceViewModel>();
            ThrottleState = model;
        }

        private ThrottleState mThrottleState;
        /// <summary>
        /// The model that this instance of the viewmodel is dealing with.
        /// </summary>
        public ThrottleState ThrottleState
        {
            get { return mThrottleState; }
            set
            {
                // Replacing the model rebuilds the source view-models and notifies all properties;
                // HasChanges is left as it was.
                if (value != mThrottleState)
                {
                    mThrottleState = value;
                    UpdateSources();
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
                if (value != mHasChanges)
                {
                    mHasChanges = value;
                    NotifyPropertyChanged("HasChanges");
                }
            }
        }

        public string ThrottleStateName
        {
            get { return (ThrottleState != null) ? ThrottleState.ThrottleStateName : null; }
            set
            {
                if (ThrottleState != null && value != ThrottleState.ThrottleStateName)
                {
                    var oldName = ThrottleState.ThrottleStateName;

                    //Check for duplicate names
                    if (GetThrottleStatesNames != null)
                    {
                        // Compares against the other states' names. For example, with states
                        // [State1, State2], renaming State1 to State2 throws and leaves the model
                        // unchanged. A null callback skips this check.
                        var statesNames = GetThrottleStatesNames();
                        statesNames.Remove(ThrottleState.ThrottleStateName);
                        if (statesNames.Contains(value))
                        {
                            throw new Exception("Throttle state with specified name already exists");
                        }
                    }

                    // The name must be runs of non-whitespace separated by whitespace. "Fan Low"
                    // passes, while "", " Fan" and "Fan " fail. A null value makes IsMatch throw
                    // ArgumentNullException.
                    var validation = new Regex(@"^[^\s]+(\s+[^\s]+)*$");
                    if (!validation.IsMatch(value))
                    {
                        throw new Exception("State name shouldn't be empty or contain leading/trailing spaces.");
                    }

                    // The model changes only after both checks pass; NameChanged is raised last,
                    // with the model as sender.
                    ThrottleState.ThrottleStateName = value;
                    NotifyPropertyChanged("ThrottleStateName");
                    HasChanges = true;

                    //Notify other parties that this state has been renamed
                    if (NameChanged != null)
                    {
                        NameChanged(ThrottleState, new ObjectRenamedEventArgs(oldName, value));
                    }
                }
            }
        }

        public ObservableCollection<EffectedSourceViewModel> AffectedSources { get; set; }

        /// <summary>
        /// Adds a trace source to the throttle device state
        /// </summary>
        /// <param name="source">the source to add</param>
        public void AddSource(string source)
        {
            // ThrottleState must be set. There is no duplicate check, so a repeated name adds a
            // second entry.
            var newSrc = new EffectedSource() { Source = source, MaxPower = _DefaultMaxPower };
            ThrottleState.AffectedSources.Add(newSrc);

            var vm = new EffectedSourceViewModel(newSrc);
            vm.PropertyChanged += SourcePropertyChanged;
            AffectedSources.Add(vm);

            HasChanges = true;
        }

        /// <summary>
        /// Removes a thermal source from the throttle device 
        /// </summary>
        /// <param name="source">The source to remove</param>
        public void RemoveSource(string source)
        {
            // Matches by name and removes only the first match; an unknown name does nothing.
            var existingSrc = AffectedSources.FirstOrDefault(x => x.Source == source);
            if(existingSrc == null)
            {
                return;
            }

            RemoveSource(existingSrc);
        }

        /// <summary>
        /// The view-model list is rebuilt from the model, so the remaining source view-models are
        /// replaced. If source_vm is not in the model, HasChanges still becomes true.
        /// </summary>
        public void RemoveSource(EffectedSourceViewModel source_vm)
        {
            ThrottleState.AffectedSources.Remove(source_vm.Model);
            UpdateSources();
            source_vm.PropertyChanged -= SourcePropertyChanged;

            HasChanges = true;
        }

        /// <summary>
        /// A null state or a null source list leaves the collection empty.
        /// </summary>
        private void UpdateSources()
        {
            AffectedSources.Clear();
            if (ThrottleState == null || ThrottleState.AffectedSources == null)
            {
                return;
            }

            for (int i = 0; i < ThrottleState.AffectedSources.Count(); i++)
            {
                var src = new EffectedSourceViewModel(ThrottleState.AffectedSources[i]);
                src.PropertyChanged += SourcePropertyChanged;
                AffectedSources.Add(src);
            }
        }

        /// <summary>
        /// Delegate for fetching the list of the states names
        /// </summary>
        /// <returns> the list of existing state names</returns>
        public delegate List<string> UsedStatesNames();
        public UsedStatesNames GetThrottleStatesNames;

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        /// <summary>
        /// Only MaxPower edits count; renaming a source does not set HasChanges.
        /// </summary>
        private void SourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MaxPower")
            {
                HasChanges = true;
            }
        }

        #endregion
    }
}
