/*
 * Wraps a Sensor model for editing its name and path, writing each edit straight to the model and
 * setting HasChanges. A rename is checked before the model changes: a blank name throws, and so
 * does a name that GetUsedSensorsNames still returns after the sensor's own current name is
 * removed. A successful rename announces the new name, marks changes and only then raises
 * NameChanged, with the model as sender and the old and new names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.TTC.Models.ThermalManagement;

namespace Intel.NORLAVEX.TTC.ViewModels.ThermalManagement
{
    /// <summary>
    /// Wraps one sensor of an Android policy. A rename is refused when another sensor has the
    /// name, and is announced through NameChanged so the zones follow it.
    /// </summary>
    public class SensorEditorViewModel : INotifyPropertyChanged
    {
        public delegate List<string> UsedSensorsNames();
        /// <summary>
        /// The names of all the policy's sensors, this one included.
        /// </summary>
        public UsedSensorsNames GetUsedSensorsNames;

        public event ObjectRenamedHandler NameChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        private bool mHasChanges;

        public SensorEditorViewModel(Sensor model)
        {
            Model = model;
        }

        public Sensor Model { get; protected set; }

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

        public string SensorName
        {
            get { return Model.SensorName; }
            set
            {
                // Assigning the current name returns before any check, so it never throws even
                // though the used names list it.
                if (value == Model.SensorName)
                    return;

                if (string.IsNullOrWhiteSpace(value))
                    throw new Exception("Sensor name shouldn't be empty");

                if (GetUsedSensorsNames != null)
                {
                    var names = GetUsedSensorsNames();
                    // Removes this sensor's own name from the returned list so it does not clash
                    // with itself; with S1 and S2 used and this sensor S1, renaming to S2 throws
                    // and S3 passes.
                    names.Remove(Model.SensorName);
                    if (names.Contains(value))
                        throw new Exception("Sensor with specified name already exists");
                }

                // The old name is taken before the overwrite so the event can carry it.
                var oldName = Model.SensorName;
                Model.SensorName = value;
                NotifyPropertyChanged("SensorName");
                HasChanges = true;

                // Raised last, when the model already holds the new name.
                if (NameChanged != null)
                    NameChanged(Model, new ObjectRenamedEventArgs(oldName, value));
            }
        }

        public string SensorPath
        {
            get { return Model.SensorPath; }
            set
            {
                // The path has no validation; any different value, including an empty one, is
                // stored and marks changes.
                if (value != Model.SensorPath)
                {
                    Model.SensorPath = value;
                    NotifyPropertyChanged("SensorPath");
                    HasChanges = true;
                }
            }
        }

        protected void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
