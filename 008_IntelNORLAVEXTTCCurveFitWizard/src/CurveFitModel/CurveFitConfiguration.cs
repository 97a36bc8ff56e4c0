using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using Intel.NORLAVEX.TTC.CurveFitWizard.WizardControl;
using Intel.NORLAVEX.TTC.Matlab;
using Intel.NORLAVEX.TTC.Models.Characterization;

namespace Intel.NORLAVEX.TTC.CurveFitWizard.CurveFitModel
{
    public class CurveFitConfiguration : INotifyPropertyChanged, IWizardBusinessObject
    {
        public List<SourceDataSet> Sources;

        /// <summary>
        /// results of curve fitting
        /// </summary>
        public CurveFitResultsDirectory ResultsDirectory;

        // lists of sensor names that represent traces selected as thermal sensors or skin points
        public List<string> TraceNames;
        public List<string> ThermalSensors;
        public List<string> FrontSkinPoints;
        public List<string> BackSkinPoints;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Captures side F, B or D, then X and Y digit groups separated by dots. For example,
        /// "F.12.3" gives side F, X 12 and Y 3. The pattern is unanchored, so it also matches
        /// inside a longer name.
        /// </summary>
        private const string DEFAULT_REGEX = "(?<side>F|B|D)\\.(?<X>\\d+)\\.(?<Y>\\d+)";
        public Regex SkinPointNameRegex;
        public static Regex DefaultSkinPointNameRegex = new Regex(DEFAULT_REGEX);

        private string _settings;

        /// <summary>
        /// replacement for Knob Settings XML file - this is a buffer for serializing curve fit configuration
        /// </summary>
        public string Settings
        {
            // The first read with no stored value loads the Knobs resource as the default. That
            // load raises no change event. Assigning null makes the next read load the default
            // again.
            get { return _settings ?? (_settings = Intel.NORLAVEX.TTC.CurveFitWizard.Properties.Resources.Knobs); }
            set
            {
                // Setting the same value raises no event, so bindings that write back do not loop.
                if (_settings != value)
                {
                    _settings = value;
                    NotifyPropertyChanged("Settings");
                }
            }
        }

        public Intel.NORLAVEX.TTC.Models.Characterization.TransientCharacterization Platform;

        /// <summary>
        /// this flag indicates whethe the PCT document measurements contains any sensors
        /// </summary>
        public bool DocumentHasTraceData
        {
            get
            {
                // Platform must be assigned before this is read. The counts come from Platform's
                // sensor lists, not from this object's own selection lists.
                return (Platform.ThermalSensors.Count > 0)||(Platform.FrontSkinPoints.Count>0)||(Platform.BackSkinPoints.Count>0);
            }
        }

        private bool _curveFitComplete;
        public bool CurveFitComplete
        {
            get { return _curveFitComplete; }
            set
            {
                if (_curveFitComplete != value)
                {
                    _curveFitComplete = value;
                    NotifyPropertyChanged("CurveFitComplete");
                }
            }
        }

        /// <summary>
        /// this flag keeps track of whether or not the user has cancelled the wizard process
        /// </summary>
        private bool _wizardCancelled;
        public bool WizardCancelled
        {
            get { return _wizardCancelled; }
            set
            {
                if (_wizardCancelled != value)
                {
                    _wizardCancelled = value;
                    NotifyPropertyChanged("WizardCancelled");
                }
            }
        }

        /// <summary>
        /// this method is called when the user has hit cancel on a wizard control bound to this business object
        /// </summary>
        public void Cancel()
        {
            // Only the first call raises a change event; later calls find the flag already set.
            this.WizardCancelled = true;
        }

        /// <summary>
        /// this flag keeps track of whether or not the user has finished the wizard process
        /// </summary>
        private bool _WizardFinished;
        public bool WizardFinished
        {
            get { return _WizardFinished; }
            set
            {
                if (value != _WizardFinished)
                {
                    _WizardFinished = value;
                    NotifyPropertyChanged("WizardFinished");
                }
            }
        }

        /// <summary>
        /// this method is called when the user has hit 'finished' on a wizard control bound to this business object
        /// </summary>
        public void Finish()
        {
            this.WizardFinished = true;
        }

        public void Dispose()
        {
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Adds / removes a particular trace name from each list depending on {true,false} state
        /// </summary>
        /// <param name="traceName"></param>
        void CheckTraceAgainstList(string traceName, ICollection<string> traceList, bool belongsFlag)
        {
            // A name is added only if it is absent, so each list holds it at most once. That is
            // why a single Remove is enough to take it out.
            if (belongsFlag && (!traceList.Contains(traceName)))
            {
                traceList.Add(traceName);
            }
            else if ((!belongsFlag) && traceList.Contains(traceName))
            {
                traceList.Remove(traceName);
            }
        }

        /// <summary>
        /// When user changes TraceSelector flag state for a given trace, this method updates the configuration accordingly
        /// </summary>
        /// <param name="ts"></param>
        public void RegisterFlagToggle(TraceSelector ts)
        {
            // The three flags are applied independently, so one trace can sit in several lists at
            // once.
            CheckTraceAgainstList(ts.Name, ThermalSensors, ts.IsThermalSensor);
            CheckTraceAgainstList(ts.Name, FrontSkinPoints, ts.IsFrontSkinPoint);
            CheckTraceAgainstList(ts.Name, BackSkinPoints, ts.IsBackSkinPoint);
        }

        public CurveFitConfiguration()
        {
            Sources = new List<SourceDataSet>();
            TraceNames = new List<string>();
            ThermalSensors = new List<string>();
            FrontSkinPoints = new List<string>();
            BackSkinPoints = new List<string>();
            _wizardCancelled = false;
            _curveFitComplete = false;
            // Each configuration gets its own regex instance, starting with the same pattern as
            // the shared default.
            SkinPointNameRegex = new Regex(DEFAULT_REGEX);
        }
    }
}
