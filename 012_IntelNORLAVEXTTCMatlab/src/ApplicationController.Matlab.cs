/*
 * Drives an external curve-fit run and reports its progress. StartCurveFit starts a browser
 * process pointed at a fixed application location. BeginMonitoring polls the shared Scoreboard
 * every two seconds and turns its status and task counts into progress, completion and
 * time-remaining properties. Both run their work through AsyncCall, which executes it inline or on
 * a BackgroundWorker and reports failures through the shared ServiceException property.
 * WorkingDirectory must be set before BeginMonitoring is called, because that method reads it
 * before any work starts.
 */
using Intel.NORLAVEX.Common;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.Common.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;


namespace Intel.NORLAVEX.TTC.Matlab
{
    /// <summary>
    /// Exposes its state as change-notifying properties so a view can bind to the caption, the
    /// percentage and the flags while background work runs.
    /// </summary>
    public class CurveFitterAppController : INotifyPropertyChanged
    {
        #region Fields and Properties

        /// <summary>
        /// Single error slot shared by every AsyncCall. Its completion handlers use it to choose
        /// between the error path and the success path.
        /// </summary>
        private Exception _serviceException = null;

        // Namable members that support ETA checking
        private string _progressCaption = string.Empty;
        /// <summary>
        /// Set from outside to stop monitoring. The polling loop checks it at the top of each pass.
        /// </summary>
        private bool _cancelPending = false;
        /// <summary>
        /// Mirrors the Scoreboard's percentage. The setter ignores changes of 0.001 or less.
        /// </summary>
        private double _percentComplete = 0.0;
        /// <summary>
        /// Set by the monitoring loop when the Scoreboard reports "Complete". The same loop also
        /// checks it to stop polling.
        /// </summary>
        private bool _complete = false;

        /// <summary>
        /// Passed as the argument to the browser executable below when StartCurveFit launches the
        /// fitter.
        /// </summary>
        public readonly string THERMAL_CURVE_FITTER_APP_LOCATION = @"http://curvefitter-host.example/ThermalCurveFitter/ThermalCurveFitter.application";
        public readonly string THERMAL_CURVE_FITTER_BROWSER = "iexplore.exe";


        #endregion

        #region Events

        /// <summary>
        /// Raised by every property setter in this class, on whatever thread performed the
        /// assignment.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Sets no state. WorkingDirectory must be assigned before BeginMonitoring is used.
        /// </summary>
        public CurveFitterAppController()
        {
        }

        #endregion

        #region Event-Raising Methods

        /// <summary>
        /// Invokes handlers synchronously on the caller's thread. When a setter runs inside a
        /// worker's service function, handlers therefore run on that worker thread.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Seeds the Scoreboard with a single-task "CurveFit" request, then polls it until
        /// cancellation, completion, a reported failure or an exception ends the loop.
        /// </summary>
        public void BeginMonitoring()
        {
            Scoreboard sb = Scoreboard.Singleton;
            // Appends a trailing backslash to the directory name. A null WorkingDirectory throws
            // here, before any asynchronous work is queued.
            sb.WorkingDirectory = this.WorkingDirectory.DirectoryName +@"\";
            sb.CurrentRequest = "CurveFit";
            sb.TasksDone = 0;
            sb.TasksTotal = 1;
            
            AsyncCall(
                waitMessage: null,
                errorMessage: "Could not monitor curve fit",
                serviceCallFunction:
                () =>
                {
                    DateTime time = default(DateTime);
                    bool bStarted = false;
                    while (true)
                    {
                        try
                        {
                            // Cancellation is checked before any Scoreboard access, so a cancel
                            // request takes effect within one two-second poll interval.
                            if (CancelPending)
                            {
                                this.ProgressCaption = "Cancelling...";
                                break;
                            }

                            // If Complete is already true when polling starts, the loop exits on
                            // its first pass.
                            if (Complete)
                                break;

                            sb.Refresh();
                            
                            string status = sb.LatestData.ClientStatus;
                            // ClientStatus must be non-null, otherwise Equals throws. The catch
                            // below would then record the error and stop polling.
                            if (status.Equals("Cancelled"))
                            {
                                ProgressCaption = "Curve fit cancelled.";
                                break;
                            }
                            else if (status.Equals("Complete"))
                            {
                                Complete = true;
                                ProgressCaption = "Curve fit complete.";
                                break;
                            }
                            else if (status.Equals("Exception"))
                            {
                                ProgressCaption = string.Format("Could not complete curve fit, because of an exception: {0}", sb.ExceptionText);
                                break;
                            }

                            // Keeps the total ahead of the done count so the remaining work is
                            // never zero or negative. For example, TasksDone 5 with TasksTotal 3
                            // raises TasksTotal to 6.
                            if (sb.TasksTotal < sb.TasksDone)
                                sb.TasksTotal = sb.TasksDone + 1;

                            PercentComplete = sb.PercentComplete;

                            // The first poll that shows a Scoreboard update but no finished task
                            // records the start time once. bStarted keeps later polls from
                            // resetting that clock.
                            if (sb.TasksDone == 0 && sb.LastUpdate > 0 && !bStarted)
                            {
                                time = DateTime.Now;
                                bStarted = true;
                                ProgressCaption = string.Format("Calculating time remaining...");
                            }
                            else if (sb.TasksDone > 0)
                            {
                                // Remaining time scales the elapsed time by the ratio of remaining
                                // tasks to finished tasks. For example, 10 minutes elapsed with 1
                                // of 4 tasks done gives 10 × 3 / 1 = 30 minutes.
                                TimeSpan elapsed = DateTime.Now - time;
                                long workRemaining = sb.TasksTotal - sb.TasksDone;
                                TimeSpan timeRemaining = (sb.TasksDone == 0)
                                    ? new TimeSpan(0, 1, 0, 0) // default value
                                    : TimeSpan.FromTicks(elapsed.Ticks * workRemaining / sb.TasksDone);
                                ProgressCaption = string.Format("Curve fit {0:F2}% done. Time remaining: {1}.",
                                    sb.PercentComplete, timeRemaining.ToHumanReadableFormat());
                            }
                        }
                        catch (Exception ex)
                        {
                            // Records the failure and ends the loop. The service function still
                            // returns true, so the worker sees no exception of its own.
                            ServiceException = ex;
                            break;
                        }

                        // Waits two seconds between polls. In inline mode this blocks the thread
                        // that called BeginMonitoring.
                        Thread.Sleep(2000);
                    }

                    return true;
                },
                completionAction:
                (results) =>
                {
                });

        }

        public void StartCurveFit()
        {
            AsyncCall(
                waitMessage: null,
                errorMessage: "Could not complete curve fit",
                serviceCallFunction:
                () =>
                {
                    try
                    {
                        ProgressCaption = String.Format("Launching ThermalCurveFitter...");
                        // Starts the browser executable with the application location as its
                        // command-line argument. Launch failures are caught below.
                        Process.Start(THERMAL_CURVE_FITTER_BROWSER, THERMAL_CURVE_FITTER_APP_LOCATION);
                        ProgressCaption = String.Format("Performing curve fit.");
                    }
                    catch (Exception e)
                    {
                        // Records the error and rethrows it. In background mode the worker stores
                        // the same exception again, and the setter raises no second notification.
                        // In inline mode the exception propagates to the caller and errorFunction
                        // is never invoked.
                        ServiceException = e;
                        throw;
                    }

                    return true;
                },
                completionAction:
                (results) =>
                {
                },
                errorFunction:
                (error) =>
                {
                    // Runs on the worker's completion path and puts the exception message and type
                    // name into the caption.
                    ProgressCaption = String.Format("Could not begin curve fit, because of an exception: {0} ({1})", error.Message, error.GetType().FullName);
                    return error;
                });
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Runs serviceCallFunction and passes its result to completionAction. When
        /// NoAsyncServiceCalls is set, both run inline and exceptions propagate to the caller.
        /// Otherwise the function runs on a BackgroundWorker, and errorFunction is called with
        /// ServiceException instead of completionAction when that field is set.
        /// </summary>
        protected void AsyncCall<TResult>(string waitMessage, string errorMessage, Func<TResult> serviceCallFunction, Action<TResult> completionAction, Func<Exception, Exception> errorFunction = null)
        {
            if (NoAsyncServiceCalls)
            {
                TResult results = serviceCallFunction();
                completionAction(results);
            }
            else
            {
                BackgroundWorker worker = new BackgroundWorker();
                
                worker.DoWork +=
                    ((sender, e) =>
                    {
                        try
                        {
                            e.Result = serviceCallFunction();
                        }
                        catch (Exception ex)
                        {
                            // Exceptions are captured into the shared field instead of e.Error.
                            // RunWorkerCompleted reads this field to choose its path.
                            ServiceException = ex;
                        }
                    });

                worker.RunWorkerCompleted +=
                    ((sender, e) =>
                    {
                        if (ServiceException != null)
                        {
                            if (errorFunction != null)
                            {
                                errorFunction(ServiceException);
                            }
                        }
                        else
                        {
                            completionAction((TResult)e.Result);
                        }
                    });

                // Clears any earlier failure before starting. Without this reset, a previous
                // call's exception would send this call down the error path.
                ServiceException = null;
                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// List variant. It runs serviceCallFunction per item through Apply and passes the
        /// succeeded items and their results to completionAction. Those two lists stay
        /// index-aligned because both are appended to only after a call succeeds.
        /// </summary>
        protected void AsyncCall<TItem, TResult>(string waitMessage, string errorMessage, IEnumerable<TItem> list, Func<TItem, TResult> serviceCallFunction, Action<IEnumerable<TItem>, List<TResult>> completionAction, Func<List<Exception>, Exception> errorFunction = null)
        {
            if (NoAsyncServiceCalls)
            {
                List<TItem> completedList = new List<TItem>();
                List<TResult> resultList = new List<TResult>();

                // Inline mode has no per-item catch, so the first failing item aborts the
                // remaining items and propagates.
                list.Apply(item =>
                    {
                        TResult results = serviceCallFunction(item);
                        resultList.Add(results);
                        completedList.Add(item);
                    });

                completionAction(completedList, resultList);
            }
            else
            {
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork +=
                    ((sender, e) =>
                    {
                        List<TItem> completedList = new List<TItem>();
                        List<TResult> resultList = new List<TResult>();
                        List<Exception> exceptionList = new List<Exception>();

                        list.Apply(item =>
                            {
                                try
                                {
                                    TResult result = serviceCallFunction(item);
                                    resultList.Add(result);
                                    completedList.Add(item);
                                }
                                catch (Exception ex)
                                {
                                    // In background mode a failing item is skipped and recorded,
                                    // and the other items still run.
                                    exceptionList.Add(ex);
                                }
                            });

                        // The packing order here (items, results, exceptions) must match the
                        // indexes read back in RunWorkerCompleted.
                        e.Result = new object[]
                            {
                                completedList,
                                resultList,
                                exceptionList
                            };
                    });

                worker.RunWorkerCompleted +=
                    ((sender, e) =>
                    {
                        object[] results = (object[])e.Result;
                        List<TItem> completedList = (List<TItem>)results[0];
                        List<TResult> resultList = (List<TResult>)results[1];
                        List<Exception> exceptionList = (List<Exception>)results[2];

                        // Any single failure suppresses completionAction for the whole list,
                        // including the items that succeeded.
                        if (exceptionList.Count > 0)
                        {
                            if (errorFunction != null)
                            {
                                errorFunction(exceptionList);
                            }
                            else
                            {
                                Exception ex = exceptionList[0];
                                // errorMessage is used as a format string. Its {0} receives the
                                // one-item or multiple-items resource text, chosen by the failure
                                // count. ServiceException is set only when no errorFunction is
                                // supplied.
                                string header = string.Format(errorMessage, exceptionList.Count == 1 ? MainResources.ValueOneItemText : MainResources.ValueMultipleItemsText);
                                ServiceException = new Exception(header, ex);
                            }
                        }
                        else
                        {
                            completionAction(completedList, resultList);
                        }
                    });

                ServiceException = null;
                worker.RunWorkerAsync();
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// When true, AsyncCall runs its work synchronously on the calling thread.
        /// </summary>
        public bool NoAsyncServiceCalls { get; set; }

        /// <summary>
        /// Notifies only when a different exception instance is assigned. Reassigning the same
        /// instance stays silent.
        /// </summary>
        public Exception ServiceException
        {
            get
            {
                return _serviceException;
            }
            set
            {
                if (_serviceException != value)
                {
                    _serviceException = value;
                    OnPropertyChanged("ServiceException");
                }
            }
        }

        /// <summary>
        /// Written from background work as well as from callers, so the thread that raises
        /// notifications varies.
        /// </summary>
        public string ProgressCaption
        {
            get
            {
                return _progressCaption;
            }
            set
            {
                if (_progressCaption != value)
                {
                    _progressCaption = value;
                    OnPropertyChanged("ProgressCaption");
                }
            }
        }

        public bool CancelPending
        {
            get
            {
                return _cancelPending;
            }
            set
            {
                if (_cancelPending != value)
                {
                    _cancelPending = value;
                    OnPropertyChanged("CancelPending");
                }
            }
        }

        public double PercentComplete
        {
            get
            {
                return _percentComplete;
            }
            set
            {
                // Uses a tolerance to avoid notifying on tiny changes. For example, 42.0005 after
                // 42.0 raises nothing, while 42.01 does.
                if (Math.Abs(_percentComplete - value) > 0.001)
                {
                    _percentComplete = value;
                    OnPropertyChanged("PercentComplete");
                }
            }
        }

        public bool Complete
        {
            get
            {
                return _complete;
            }
            set
            {
                if (_complete != value)
                {
                    _complete = value;
                    OnPropertyChanged("Complete");
                }
            }
        }

        /// <summary>
        /// Source of the directory name that BeginMonitoring gives the Scoreboard.
        /// </summary>
        public CurveFitResultsDirectory WorkingDirectory { get; set; }
        #endregion


    }
}
