/*
 * Drives the curve-fitting step of the wizard. BeginCurveFit writes the settings and source lists
 * into the working directory and filters each source's traces. It then starts a CurveFitEngine
 * whose Progress and Status changes are copied into PercentComplete and ProgressCaption for the
 * view, and Running, set around the run, decides which of the run and cancel commands is enabled.
 * CancelCurveFit only flags the engine. OnEngineCompleted is reached from the engine's Completed
 * event or from a start-up exception; it resets the flags, sets the final caption and marks the
 * step Complete, which IsValid reports, only after an uncancelled, error-free run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.TTC.CurveFitWizard.WizardControl.Models;
using Intel.NORLAVEX.TTC.Engines;
using Intel.NORLAVEX.TTC.Matlab;
using Intel.NORLAVEX.TTC.Models;

namespace Intel.NORLAVEX.TTC.CurveFitWizard.CurveFitModel
{
    public class CurveFitStepViewModel : WizardStepViewModelBase<CurveFitConfiguration>
    {

        public ICommand RunCurveFitCommand { get; protected set; }
        public ICommand CancelCurveFitCommand { get; protected set; }

        public CurveFitStepViewModel(CurveFitConfiguration c)
            : base(c)
        {
            WorkingDirectory = new CurveFitResultsDirectory();
            // Run is enabled only while no fit is running and Cancel only while one is; the
            // Running setter is what makes both re-query.
            RunCurveFitCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(BeginCurveFit, () => { return !Running; });
            CancelCurveFitCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(CancelCurveFit, () => { return Running; });
        }

        public override string DisplayName
        {
            get { return "Curve Fitting"; }
        }

        public override bool IsValid()
        {
            return Complete;
        }

        public CurveFitResultsDirectory WorkingDirectory { get; set; }

        /// <summary>
        /// Engine of the fit in progress; set by BeginCurveFit and cleared by OnEngineCompleted, so
        /// CancelCurveFit flags nothing once a run has ended.
        /// </summary>
        protected CurveFitEngine _Engine;

        #region Progress Handling

        private string _progressValue;
        private string _progressCaption;
        private bool _cancelPending;
        private bool _running;
        private bool _complete;
        private double _percentComplete;

        public string ProgressValue
        {
            get { return _progressValue; }
            set { if (_progressValue != value) { _progressValue = value; NotifyPropertyChanged("ProgressValue"); } }
        }

        public string ProgressCaption
        {
            get { return _progressCaption; }
            set { if (_progressCaption != value) { _progressCaption = value; NotifyPropertyChanged("ProgressCaption"); } }
        }

        public bool CancelPending
        {
            get { return _cancelPending; }
            // Any change, including back to false, overwrites ProgressCaption with
            // "Cancelling...", so OnEngineCompleted must set its final caption after clearing this
            // flag.
            set { if (_cancelPending != value) { _cancelPending = value; NotifyPropertyChanged("CancelPending"); ProgressCaption = "Cancelling..."; } }
        }

        public bool Running
        {
            get { return _running; }
            set
            {
                if (value != _running)
                {
                    _running = value;
                    // After notifying, both commands are re-queried; the casts below assume they
                    // are still the Prism DelegateCommand instances made in the constructor.
                    NotifyPropertyChanged("Running");
                    ((Microsoft.Practices.Prism.Commands.DelegateCommand)RunCurveFitCommand).RaiseCanExecuteChanged();
                    ((Microsoft.Practices.Prism.Commands.DelegateCommand)CancelCurveFitCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public bool Complete
        {
            get { return _complete; }
            set { if (_complete != value) { _complete = value; NotifyPropertyChanged("Complete"); } }
        }

        public double PercentComplete
        {
            get { return _percentComplete; }
            set
            {
                // Changes of 0.001 or less are not raised; e.g. an engine Progress of 0.42 and
                // then 0.420005 gives 42 and 42.0005, a difference of 0.0005, so the second value
                // is not announced.
                if (Math.Abs(_percentComplete - value) > 0.001)
                {
                    _percentComplete = value;
                    NotifyPropertyChanged("PercentComplete");
                }
            }
        }

        #endregion

        /// <summary>
        /// Queues the action on the WPF dispatcher at SystemIdle priority when an Application
        /// exists, so it runs after higher-priority dispatcher work; without one it runs at once on
        /// the calling thread.
        /// </summary>
        private void InvokeDelayedAction(Action action)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.InvokeAsync(action, DispatcherPriority.SystemIdle);
            }
            else
            {
                action.Invoke();
            }
        }

        /// <summary>
        /// Writes three files into the working directory: knobs.txt holds the Settings text
        /// unchanged, sources.txt holds one "MatlabFileName&lt;tab&gt;Name" line per source, and
        /// s_power.txt holds one "file name without extension&lt;tab&gt;ScaleCoefficient" line per
        /// source, in the same order. For example, MatlabFileName "run1.mat", Name "Run 1" and
        /// coefficient 0.5 give "run1.mat\tRun 1" and "run1\t0.5".
        /// </summary>
        public void WriteKnobsToWorkingDirectory()
        {
            using (TextWriter tw = new StreamWriter(Path.Combine(WorkingDirectory.DirectoryInfoHandle.FullName, "knobs.txt")))
            {
                tw.Write(BusinessObject.Settings);
            }
            StringBuilder bulkInputSheetBuilder = new StringBuilder();
            StringBuilder sPowerSheetBuilder = new StringBuilder();
            foreach (var source in BusinessObject.Sources)
            {
                bulkInputSheetBuilder.Append(
                    string.Format("{0}\t{1}\r\n",
                        source.MatlabFileName,
                        source.Name
                        ));
                sPowerSheetBuilder.Append(
                    string.Format("{0}\t{1}\r\n",
                        Path.GetFileNameWithoutExtension(source.MatlabFileName),
                        source.ScaleCoefficient
                        ));
            }
            TextWriter srcWriter = new StreamWriter(Path.Combine(WorkingDirectory.DirectoryInfoHandle.FullName, "sources.txt"));
            try
            {
                srcWriter.Write(bulkInputSheetBuilder.ToString());
            }
            finally
            {
                srcWriter.Close();
            }
			TextWriter sPowerTW = new StreamWriter(Path.Combine(WorkingDirectory.DirectoryInfoHandle.FullName, "s_power.txt"));
            try
            {
                sPowerTW.Write(sPowerSheetBuilder.ToString());
            }
            finally
            {
                sPowerTW.Close();
            }
        }

        /// <summary>
        /// Order matters: the files and filtered traces must be in the working directory before the
        /// engine runs on it. The handlers are attached before Running is set and the run starts,
        /// so events raised during the run reach them.
        /// </summary>
        public void BeginCurveFit()
        {
            BusinessObject.ResultsDirectory = WorkingDirectory;
            WriteKnobsToWorkingDirectory();
            FilterInputDataSets();
            string dirname = WorkingDirectory.DirectoryName;
            using (new WaitCursor())
            {
                _Engine = new CurveFitEngine();
            }
            _Engine.PropertyChanged += (object sender, PropertyChangedEventArgs args) =>
            {
                CurveFitEngine engine = sender as CurveFitEngine;
                if (args.PropertyName == "Progress")
                {
                    // Progress is scaled by 100, e.g. 0.25 shows as 25.
                    PercentComplete = (engine.Progress * 100);
                }
                if (args.PropertyName == "Status")
                {
                    ProgressCaption = engine.Status;
                }
            };
            _Engine.Completed += OnEngineCompleted;
            Running = true;
            try
            {
                _Engine.RunCurveFit(dirname);
            }
            catch (Exception ex)
            {
                // A failure to start is shown to the user and then routed through the same
                // completion path as an engine error, so Running is cleared and the caption shows
                // the error.
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                OnEngineCompleted(_Engine, new AsyncCompletedEventArgs(ex, false, null));
            }

        }

        public void CancelCurveFit()
        {
            // The bar is reset even when no fit is running; completion is then handled by
            // OnEngineCompleted, which checks the same Cancel flag.
            PercentComplete = 0;
            if (_Engine != null)
            {
                CancelPending = true;
                _Engine.Cancel = true;
            }
        }

        public void FilterInputDataSets()
        {
            // Prepare a list of traces to include
            List<string> includedTraces = BusinessObject.ThermalSensors.ToList();
            includedTraces.AddRange(BusinessObject.FrontSkinPoints.Where(s => { return !includedTraces.Contains(s); }));
            includedTraces.AddRange(BusinessObject.BackSkinPoints.Where(s => { return !includedTraces.Contains(s); }));
            foreach (SourceDataSet ds in BusinessObject.Sources)
            {
                ds.ExcludeUnusedTraces(includedTraces);
                ds.WriteFilteredTraceData(WorkingDirectory.DirectoryInfoHandle);
            }
        }

        /// <summary>
        /// Cancellation takes precedence over an error in the caption; e.g. a cancelled run that
        /// also reports an error shows "Canceled." and Complete stays false.
        /// </summary>
        private void OnEngineCompleted(object sender, AsyncCompletedEventArgs args)
        {
            CurveFitEngine engine = sender as CurveFitEngine;
            Running = false;
            CancelPending = false;
            if (args.Error == null && !engine.Cancel)
            {
                Complete = true;
            }
            if (engine.Cancel)
            {
                ProgressCaption = "Canceled.";
            }
            else if (args.Error != null)
            {
                ProgressCaption = "Error: " + args.Error.Message;
            }
            else
            {
                ProgressCaption = "Done.";
            }
            _Engine = null;
        }

        public override bool CanCancel()
        {
            if (Running == false) return true;
            MessageBoxResult result = MessageBox.Show("Cancel the curve fit process?",
                    "Question", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            // Running is checked again because the fit may have finished while the dialog was
            // open; in that case this returns false.
            if (result == MessageBoxResult.OK && Running)
            {
                CancelCurveFit();
                return true;
            }
            return false;
        }

    }
}
