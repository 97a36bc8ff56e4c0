/*
 * Reconciliation step of the wizard, which checks that every source data set has the same trace
 * columns. ReconcileColumnsInDataSets counts where each header occurs, keeps the headers present
 * in every source as the configuration's sorted TraceNames, and lists the others in a diagnostic
 * text. When the document already holds trace data, it also checks the characterization's defined
 * traces against the kept ones, then sets CanContinue, which IsValid returns. AsyncCall runs a
 * function on a BackgroundWorker and shows a failure in ReconciliationDiagnostics, and the
 * progress label and in-progress flag are bindable state for the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Intel.NORLAVEX.TTC.CurveFitWizard.WizardControl.Models;
using Intel.NORLAVEX.TTC.Models.Characterization;

namespace Intel.NORLAVEX.TTC.CurveFitWizard.CurveFitModel
{
    public class ReconciliationStepViewModel : WizardStepViewModelBase<CurveFitConfiguration>
    {
        private bool _canContinue;
        /// <summary>
        /// Shared by every AsyncCall: the worker stores a thrown exception here and the completion
        /// handler reads it, so overlapping calls share one slot.
        /// </summary>
        public Exception ServiceException;

        public ReconciliationStepViewModel(CurveFitConfiguration c)
            : base(c)
        {
            ReconciliationDiagnostics = "";
            CanContinue = false;
        }

        /// <summary>
        /// If True, then the wizard can advance to the next step or finish this wizard process.
        /// Usually, the wizard engine will also enable the 'Next' (or similar) button.
        /// </summary>
        public bool CanContinue
        {
            get { return _canContinue; }
            set
            {
                if (_canContinue != value)
                {
                    _canContinue = value;
                    NotifyPropertyChanged("CanContinue");
                }
            }
        }

        public override string DisplayName
        {
            get { return "Reconciliation"; }
        }

        /// <summary>
        /// An errorFunction can translate the exception or return null to suppress the message;
        /// completionAction runs only when no exception was stored.
        /// </summary>
        public void AsyncCall<TResult>(string waitMessage, string errorMessage,
            Func<TResult> serviceCallFunction, Action<TResult> completionAction, Func<Exception, Exception> errorFunction = null)
        {
            Guid activity = Guid.NewGuid();
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (object sender, DoWorkEventArgs e) =>
            {
                try
                {
                    e.Result = serviceCallFunction.Invoke();
                }
                catch (Exception ex)
                {
                    // The exception is kept rather than rethrown, so e.Result stays unset and the
                    // completion handler decides from ServiceException alone.
                    ServiceException = ex;
                }
            };

            worker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
                {
                    // RunWorkerCompleted runs on the starting thread when that thread has a
                    // synchronization context such as the WPF dispatcher, so bound properties are
                    // set from there.
                    ReconciliationInProgress = false;
                    if (ServiceException != null)
                    {
                        Exception ex = errorFunction != null ? errorFunction.Invoke(ServiceException) : ServiceException;
                        if (ex != null)
                        {
                            ReconciliationDiagnostics =
                                $"An exception occurred while processing the incoming data sets: {ex.Message} ({ex.GetType().FullName})\r\nPlease check the source documents and try again.";
                        }
                    }
                    else
                    {
                        completionAction.Invoke((TResult)e.Result);
                    }
                };
            // Cleared before starting so an error from an earlier call does not make this one
            // fail.
            ServiceException = null;
            worker.RunWorkerAsync(null);
        }

        private string _reconciliationDiagnostics;
        public string ReconciliationDiagnostics
        {
            get { return _reconciliationDiagnostics; }
            set
            {
                if (_reconciliationDiagnostics != value)
                {
                    _reconciliationDiagnostics = value;
                    NotifyPropertyChanged("ReconciliationDiagnostics");
                }
            }
        }

        public string ReconcileColumnsInDataSets()
        {
            // allColumns counts header occurrences over all sources, and headersBySource keeps
            // each source's headers under its Name, so sources sharing a Name share one list.
            Dictionary<string, int> allColumns = new Dictionary<string, int>();
            Dictionary<string, List<string>> headersBySource = new Dictionary<string, List<string>>();

            TransientCharacterization ch = BusinessObject.Platform;
            ReconciliationInProgress = true;
            ReconciliationProgressLabel = "Loading DataSets..";
            var i = 0;
            foreach (SourceDataSet ds in BusinessObject.Sources)
            {
                i++;
                ReconciliationProgressLabel = $"Loading {i} of {BusinessObject.Sources.LongCount()}";
                foreach (string header in ds.ColumnNames)
                {
                    if (!allColumns.ContainsKey(header))
                    {
                        allColumns[header] = 0;
                    }
                    allColumns[header]++;

                    if (!headersBySource.ContainsKey(ds.Name))
                    {   
                        headersBySource[ds.Name] = new List<string>();
                    }
                    headersBySource[ds.Name].Add(header);
                }
            }

            // Clear the list of allowed trace outputs; this will be populated with each trace that was found in each source doc.
            BusinessObject.TraceNames.Clear();

            StringBuilder diagnostics = new StringBuilder();

            ReconciliationProgressLabel = $"Looking for Missing Traces...";

            // Reconcile all data headers against each other.
            foreach (string thisHeader in allColumns.Keys)
            {
                // If the column was found in every document, it becomes an allowed trace output.
                if (allColumns[thisHeader] == BusinessObject.Sources.Count)
                {
                    // For example, with three sources a header counted 3 times is kept, while one
                    // counted twice is reported below with the one source lacking it. The count is
                    // by occurrence, so a header repeated inside one source counts more than once.
                    BusinessObject.TraceNames.Add(thisHeader);
                }
                else
                {
                    var sourcesWithoutHeader =
                        BusinessObject.Sources.Where(src => !headersBySource[src.Name].Contains<string>(thisHeader))
                            .Select(ds2 => ds2.Name).ToList();
                    string missingDataSource = string.Join(", ", sourcesWithoutHeader);
                    if (diagnostics.Length == 0)
                    {
                        // The heading is written only before the first missing header, and any
                        // non-empty diagnostic later means failure.
                        diagnostics.Append("One or more trace outputs were not found in all of the source documents, and have been removed from the trace list:\r\n");
                    }
                    diagnostics.Append($"* '{thisHeader}' not found in: {missingDataSource}\r\n");
                }
            }
            BusinessObject.TraceNames.Sort();
            ReconciliationProgressLabel = "Checking Characterization...";

            if (BusinessObject.DocumentHasTraceData)
            {
                // Every sensor and skin point already defined in the characterization must be
                // among the kept traces; a single missing one adds the diagnostic and blocks
                // continuing.
                var definedTraces = new List<string>(ch.ThermalSensorNames);
                definedTraces.AddRange(ch.FrontSkinPointNames);
                definedTraces.AddRange(ch.BackSkinPointNames);
                if (definedTraces.Any(n => !BusinessObject.TraceNames.Contains(n)))
                {
                    diagnostics.Append("Trace data currently in the document does not match what is " +
                        "in the new thermal data. Please create another platform characterization, then relaunch this wizard.\r\n");
                }
            }

            // Any text collected so far, from missing headers or the characterization check,
            // blocks the wizard.
            if (diagnostics.Length == 0)
            {
                CanContinue = true;
                diagnostics.Append("Reconciliation successful - each trace output was found in every source document.\r\n");
            }
            else
            {
                CanContinue = false;
                diagnostics.Append("\r\nAborting curve fit process. Click 'Cancel' to close this window.");
            }

            BusinessObject.TraceNames.Sort();
            ReconciliationInProgress = false;
            // Invoke runs the re-query synchronously on the UI dispatcher, so this needs a running
            // WPF Application and also works when called from a worker thread.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                new Action(ActivateNextButton));

            // The diagnostics are both stored in the bound property and returned to the caller.
            return ReconciliationDiagnostics = diagnostics.ToString();    
        }

        public override bool IsValid()
        {
            return CanContinue;
        }

        /// <summary>
        /// Asks WPF to raise CommandManager.RequerySuggested, so commands hooked to it re-evaluate
        /// CanExecute against the new CanContinue.
        /// </summary>
        private void ActivateNextButton()
        {
            // Re-evaluate all commands for this window to make the Next button enable.
            CommandManager.InvalidateRequerySuggested();
        }


        private string _reconciliationProgressLabel;

        public string ReconciliationProgressLabel
        {
            get { return _reconciliationProgressLabel; }
            set
            {
                if (_reconciliationProgressLabel != value)
                {
                    _reconciliationProgressLabel = value;
                    NotifyPropertyChanged("ReconciliationProgressLabel");
                }
            }
        }

        private bool _reconciliationInProgress;
        public bool ReconciliationInProgress
        {
            get { return _reconciliationInProgress; }
            set
            {
                if (_reconciliationInProgress != value)
                {
                    _reconciliationInProgress = value;
                    NotifyPropertyChanged("ReconciliationInProgress");
                }
            }
        }
    }
}
