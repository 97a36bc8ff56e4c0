/*
 * Holds the role chosen for one named trace as a single TransientTraceType, and exposes that role
 * as four boolean properties bound to a group of radio buttons. Each instance gets its own
 * radio-button group name, so a choice in one trace's buttons does not uncheck another trace's
 * buttons. Changes raise PropertyChanged for EditMode.
 */
using System.ComponentModel;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Models.Characterization;

namespace Intel.NORLAVEX.TTC.CurveFitWizard.CurveFitModel
{
    public class TraceSelector : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by all instances and pre-incremented in the constructor, so the first selector
        /// gets group ThermalRBGroup_1 and the next ThermalRBGroup_2.
        /// </summary>
        private static int _nextGroupID;
        private TransientTraceType _editMode;

        #region Properties

        /// <summary>
        /// User readable name of column column, also used to set the data file column name
        /// </summary>
        public string Name { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Group for sensor skin radio buttons, unique per group
        /// </summary>
        public string SensorSkinRadioButtonGroup { get; set; }

        #endregion Properties

        public TraceSelector(string name)
        {
            Name = name;
            int thisGroupID = ++_nextGroupID;
            // A new trace starts with the none role.
            _editMode = TransientTraceType.NoneSkinPoints;
            SensorSkinRadioButtonGroup = string.Format("ThermalRBGroup_{0}", thisGroupID);
        }

        public TransientTraceType EditMode
        {
            get { return _editMode; }
            set
            {
                if (_editMode != value)
                {
                    _editMode = value;
                    OnPropertyChanged("EditMode");
                }
            }
        }

        public bool IsThermalSensor
        {
            get { return _editMode == TransientTraceType.ThermalSensors; }
            // These setters act only on true. When a radio button is unchecked because another in
            // its group was checked, the arriving false must not overwrite the mode the other
            // button just set. Changes raise only "EditMode", not the boolean property names.
            set { if (value) EditMode = TransientTraceType.ThermalSensors; }
        }

        public bool IsFrontSkinPoint
        {
            get { return _editMode == TransientTraceType.FrontSkinPoints; }
            set { if (value) EditMode = TransientTraceType.FrontSkinPoints; }
        }

        public bool IsBackSkinPoint
        {
            get { return _editMode == TransientTraceType.BackSkinPoints; }
            set { if (value) EditMode = TransientTraceType.BackSkinPoints; }
        }

        public bool IsNoneSkinPoint
        {
            get { return _editMode == TransientTraceType.NoneSkinPoints; }
            set { if (value) EditMode = TransientTraceType.NoneSkinPoints; }
        }

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
