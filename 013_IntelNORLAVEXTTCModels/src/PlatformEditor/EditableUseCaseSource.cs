/*
 * Wraps a UseCaseSource for an editor that offers a single preset value, a value range, a list of
 * user options, or no value at all. A shared static counter gives each instance its own
 * radio-button group and button names, so several instances on one screen never share a group.
 * Value and limit edits go straight to the wrapped source. The last non-null value of each is kept
 * locally and shown whenever the source holds null. Setting EditMode clears the fields the new
 * mode does not use, seeds defaults for the ones it does, and then announces the mode and its
 * three flag properties.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Models.Characterization;

namespace Intel.NORLAVEX.TTC.Models.PlatformEditor
{
    public class EditableUseCaseSource : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by all instances and only ever incremented, so each instance built in this
        /// process gets a different suffix.
        /// </summary>
        private static int _nextGroupID;
        public UseCaseSource Source;

        private readonly string _radioButtonGroup;
        private readonly string _rbValueName;
        private readonly string _rbRangeName;

        private double _value;
        private double _lowerLimit;
        private double _upperLimit;
        private PowerProfileSourceEditMode _editMode;

        public event PropertyChangedEventHandler PropertyChanged;

        public EditableUseCaseSource(UseCaseSource ucs)
        {
            Source = ucs;

            int groupID = _nextGroupID++;

            _radioButtonGroup = string.Format("UseCaseRBGroup_{0}", groupID);
            _rbValueName      = string.Format("UCS_SingleValue_{0}", groupID);
            _rbRangeName      = string.Format("UCS_ValueRange_{0}", groupID);
            RbOptionName      = string.Format("UCS_ValueOptions_{0}", groupID);

            // The starting mode comes from the source itself. Null numbers in the source are
            // cached as 0 so the getters below always have something to show.
            _editMode         = ucs.GetEditMode(true);
            _value            = ucs.Value ?? 0;
            _lowerLimit       = ucs.LowerLimit ?? 0;
            _upperLimit       = ucs.UpperLimit ?? 0;
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string RadioButtonGroup { get { return _radioButtonGroup; } }
        public string RBValueName { get { return _rbValueName; } }
        public string RBRangeName { get { return _rbRangeName; } }

        public string RbOptionName { get; private set; }

        public string Name
        {
            get { return Source.Name; }
            set
            {
                if (Source.Name != value)
                {
                    Source.Name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        public double? Value
        {
            // Falls back to the last non-null value set or loaded, so after a mode change clears
            // Source.Value the getter still returns the old number; it never returns null.
            get          { return Source.Value.HasValue ? Source.Value.Value : _value; }
            set
            {
                if (Source.Value != value)
                {
                    // A null only clears the source; the cache keeps the previous number. The two
                    // limit properties below follow the same pattern.
                    if (value != null)
                        _value = value.Value;

                    Source.Value = value;
                    NotifyPropertyChanged("Value");
                }
            }
        }

        public double? LowerLimit
        {
            get          { return Source.LowerLimit.HasValue ? Source.LowerLimit.Value : _lowerLimit; }
            set
            {
                if (Source.LowerLimit != value)
                {
                    if (value != null)
                        _lowerLimit = value.Value;

                    Source.LowerLimit = value;
                    NotifyPropertyChanged("LowerLimit");
                }
            }
        }

        public double? UpperLimit
        {
            get { return Source.UpperLimit.HasValue ? Source.UpperLimit.Value : _upperLimit; }
            set
            {
                if (Source.UpperLimit != value)
                {
                    if (value != null)
                        _upperLimit = value.Value;

                    Source.UpperLimit = value;
                    NotifyPropertyChanged("UpperLimit");
                }
            }
        }

        public List<SourceOption> Options
        {
            get { return Source.Options; }
            set
            {
                if (Source.Options != value)
                {
                    Source.Options = value;
                    NotifyPropertyChanged("Options");
                }
            }
        }

        public string OptionsAsText
        {
            get
            {
                // Options named a with value 1 and b with value 2 give "a:1, b:2"; a null or empty
                // list gives "None".
                if (Source.Options != null && Source.Options.Count > 0)
                    return string.Join(", ", Source.Options.Select(o => string.Format("{0}:{1}", o.Name, o.Value)));
                return "None";
            }
        }

        public int OptionCount
        {
            get
            {
                if (Source.Options == null)
                    return 0;
                return Source.Options.Count;
            }
        }

        public bool EditModeIsValue
        {
            get { return EditMode == PowerProfileSourceEditMode.PresetValue; }
            // Only true is acted on. When a bound radio button is unchecked and pushes false, the
            // mode is left to whichever flag is set true.
            set { if (value) EditMode = PowerProfileSourceEditMode.PresetValue; }
        }
        public bool EditModeIsRange
        {
            get { return EditMode == PowerProfileSourceEditMode.ValueRange; }
            set { if (value) EditMode = PowerProfileSourceEditMode.ValueRange; }
        }
        public bool EditModeIsOptions
        {
            get { return EditMode == PowerProfileSourceEditMode.UserOptions; }
            set { if (value) EditMode = PowerProfileSourceEditMode.UserOptions; }
        }

        public PowerProfileSourceEditMode EditMode
        {
            get { return _editMode; }
            set
            {
                if (_editMode != value)
                {
                    // Stored before the switch, so handlers of the Value, limit and Options
                    // notifications raised inside it already see the new mode.
                    _editMode = value;

                    switch (value)
                    {
                        // Disabled clears all four fields on the source. The local caches keep
                        // their numbers, so the getters still show them.
                        case PowerProfileSourceEditMode.Disabled:
                            Value = null;
                            UpperLimit = null;
                            LowerLimit = null;
                            Options = null;
                            break;
                        case PowerProfileSourceEditMode.PresetValue:
                            // An existing value is left in place; only a null source value is
                            // seeded with 0.
                            if (Source.Value == null)
                                Value = 0;

                            UpperLimit = null;
                            LowerLimit = null;
                            Options = null;
                            break;
                        case PowerProfileSourceEditMode.ValueRange:
                            Value = null;

                            if (Source.LowerLimit == null)
                                LowerLimit = 0;

                            // UpperLimit is seeded from the LowerLimit getter. A range with lower
                            // 5 and no upper becomes 5 to 5, and one with neither becomes 0 to 0.
                            if (Source.UpperLimit == null)
                                UpperLimit = LowerLimit;

                            Options = null;
                            break;
                        case PowerProfileSourceEditMode.UserOptions:
                            Value = null;
                            UpperLimit = null;
                            LowerLimit = null;

                            // An existing options list is kept; only a missing list is replaced
                            // with an empty one.
                            Options = Options ?? new List<SourceOption>();
                            break;
                    }

                    // All three flags are announced because one mode change can switch one flag on
                    // and another off at the same time.
                    NotifyPropertyChanged("EditMode");
                    NotifyPropertyChanged("EditModeIsValue");
                    NotifyPropertyChanged("EditModeIsRange");
                    NotifyPropertyChanged("EditModeIsOptions");
                }
            }
        }
    }
}
