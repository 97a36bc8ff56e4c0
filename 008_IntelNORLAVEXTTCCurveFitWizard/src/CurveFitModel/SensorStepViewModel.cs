/*
 * Sensors step of the wizard: turns each reconciled trace name into a TraceSelector, classified by
 * its name prefix, and forwards every property change of a selector to the configuration's
 * RegisterFlagToggle. The step is valid only when the configuration holds at least one thermal
 * sensor, one front skin point and one back skin point.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Intel.NORLAVEX.TTC.CurveFitWizard.WizardControl.Models;

namespace Intel.NORLAVEX.TTC.CurveFitWizard.CurveFitModel
{
    public class SensorStepViewModel : WizardStepViewModelBase<CurveFitConfiguration>
    {
        public SensorStepViewModel(CurveFitConfiguration c)
            : base(c)
        {
            // Starts empty so the view binds to a non-null list before GenerateSelectableTraceList
            // runs.
            TraceSelectionList = new ObservableCollection<TraceSelector>(new List<TraceSelector>());   
        }

        public ObservableCollection<TraceSelector> TraceSelectionList
        {
            get { return _traceSelectionList; }
            set
            {
                if (_traceSelectionList != value)
                {
                    _traceSelectionList = value;
                    NotifyPropertyChanged("TraceSelectionList");
                }
            }
        }

        public void GenerateSelectableTraceList()
        {
            List<TraceSelector> sensors = new List<TraceSelector>();
            foreach (string sensor in BusinessObject.TraceNames)
            {
                TraceSelector ts = new TraceSelector(sensor);
                ts.PropertyChanged += TraceSelectorFlagChanged;
                // The prefix decides the default role: "F." and "D." mark front skin points, "B."
                // marks back skin points, and anything else is a thermal sensor; e.g. "B.Lid" is a
                // back skin point. The handler is attached first, so a change notification raised
                // here also reaches RegisterFlagToggle.
                if (sensor.StartsWith("F.") || sensor.StartsWith("D."))
                {
                    ts.IsFrontSkinPoint = true;
                }
                else if (sensor.StartsWith("B."))
                {
                    ts.IsBackSkinPoint = true;
                }
                else
                {
                    ts.IsThermalSensor = true;
                }
                sensors.Add(ts);
            }
            TraceSelectionList = new ObservableCollection<TraceSelector>(sensors);
        }

        private void TraceSelectorFlagChanged(object sender, PropertyChangedEventArgs e)
        {
            TraceSelector ts = sender as TraceSelector;
            BusinessObject.RegisterFlagToggle(ts);
        }

        private ObservableCollection<TraceSelector> _traceSelectionList;

        public override string DisplayName
        {
            get { return "Sensors and Skin Points"; }
        }

        public override bool IsValid()
        {
            return BusinessObject.ThermalSensors.Count > 0 && BusinessObject.FrontSkinPoints.Count > 0 &&
                   BusinessObject.BackSkinPoints.Count > 0;
        }
    }
}
