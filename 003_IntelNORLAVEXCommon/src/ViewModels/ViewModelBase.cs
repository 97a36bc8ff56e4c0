using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.Common.Interfaces;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Common.Resources;
using Intel.NORLAVEX.Common.Utilities;

namespace Intel.NORLAVEX.Common.ViewModels
{
    /// <summary>
    /// Base class for the ViewModel. Provides object lifetime and
    /// state management for data-bound UIs. The goal of the ViewModel
    /// is to keep Windows and Controls focused on UI only by transferring
    /// all Control & Window related code here instead of the individual
    /// View's code behind.
    /// 
    /// This base class implements the basic interface for all
    /// ViewModels to provide:
    /// 
    /// General: INotifyPropertyChanged, IDataErrorInfo
    /// ModelValidationHandling (IDataErrorInfo of ErrorHandler)
    /// 
    /// The class also provides lifetime manageent features for
    /// loading and unloading of views.
    /// </summary>
    public abstract class ViewModelBase : ObservableObject
    {
        /// <summary>
        /// A new random value per instance, written into the load and unload log lines to tell
        /// instances apart.
        /// </summary>
        public Guid Id;

        #region Implementation

        /// <summary>
        /// Constructor sets up some common dependent properties.
        /// </summary>
        protected ViewModelBase()
        {
            Id = Guid.NewGuid();
        }

        public void Load()
        {
            // Load does nothing once Loaded is true; Reload always calls DoLoad.
            if (!Loaded)
            {
                Logs.Debug(() => string.Format(LogResources.LoadingViewModelText, Id, GetType().Name));
                Reload();
            }
        }

        /// <summary>
        /// Loads a form from currently loaded key values
        /// </summary>
        public void Reload()
        {
            DoLoad();
            // Set after DoLoad, so if DoLoad throws, Loaded stays false and the next Load tries
            // again.
            Loaded = true;
        }
        /// <summary>
        /// Unloads all child forms
        /// </summary>
        public void Unload()
        {
            Logs.Debug(() => string.Format(LogResources.UnloadingViewModelText, Id, GetType().Name));
            DoUnload();

            // Runs after DoUnload and clears HasChanges. Unload does not reset Loaded, so a later
            // Load will not reload.
            DisableTracking();
        }

        public abstract void Refresh();

        /// <summary>
        /// Override to load the data of the view model.
        /// </summary>
        protected abstract void DoLoad();

        /// <summary>
        /// Event that's fired when Load() has completed
        /// </summary>
        public event EventHandler LoadComplete;

        /// <summary>
        /// Event bindable method that fires LoadComplete Event
        /// </summary>
        public void OnLoadComplete(object sender, EventArgs e)
        {
            if (LoadComplete != null)
                LoadComplete(sender, e);
        }

        public virtual void SetCountInStatusBar()
        {
        }

        #endregion


        #region Properties

        private bool _loaded;
        /// <summary>
        /// Determines whether the data was loaded. Used to avoid reloading of data
        /// on property changes.
        /// </summary>
        /// <remarks>
        /// This property is only valid after the Load event has fired.
        /// </remarks>
        public bool Loaded
        {
            get { return _loaded; }
            // ReSharper disable once MemberCanBePrivate.Global
            protected set
            {
                // LoadComplete fires only when the value flips, in either direction. A Reload on
                // an already loaded model raises nothing.
                if (_loaded == value)
                    return;

                _loaded = value;
                OnLoadComplete(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Determines if the form is loaded in DesignMode which is useful when
        /// writing shutdown code that shouldn't fire at DesignTime in the designer.
        /// </summary>
        /// <remarks>
        /// External property that can be bound against that is assigned from the
        /// UserControl - no design time code to access the view model.
        ///
        /// Use in forms to validate whether design time actions should execute
        /// such as hooking up events or adding class instances.
        /// </remarks>
        public bool IsInDesignMode { get; set; }

        /// <summary>
        /// Determines whether the view model is within an active view (this is for view models shared between multiple tabs)
        /// </summary>
        /// <remarks>
        /// External property that can be bound against that is assigned from the
        /// UserControl - no design time code to access the view model.
        /// </remarks>
        public bool IsInActiveView { get; set; }

        /// <summary>
        /// Exception object to track service errors that might occur and
        /// need to be reported back from a background thread.
        ///
        /// This property is used for service calllback hookups in asynchronous
        /// invocations only.
        /// </summary>
        public Exception ServiceException { get; set; }

        /// <summary>
        /// Determines whether asynchronous background calls are made.
        /// </summary>
        /// <remarks>
        /// Used to make background calls for production code, but
        /// synchronous calls for unit testing. This is useful for
        /// testing so we can test without having the BackgroundWorker
        /// in the way.
        /// </remarks>
        public bool NoAsyncServiceCalls { get; set; }

        /// <summary>
        /// Determines whether exceptions are displayed on forms
        /// </summary>
        public bool NoExpectionOnShowError { get; set; }

        /// <summary>
        /// WPF Window that the form is hosted in. Used when opening dialogs.
        /// </summary>
        public ITopView TopView { get; set; }

        // this is virtual to enable inheritance running changes against the base model's Child tracking fields
        /// <summary>
        /// Handles property changed events from nested child items and allows
        /// a model that supports 2 way binding to have its tracking properties
        /// updated.
        /// </summary>
        /// <param name="propertyName">Name of the child property that was fired on the child.</param>
        public virtual void OnChildItemTrackingPropertyChanged(string propertyName)
        {
        }


        #endregion

        #region Implementation Code

        protected IMessageBoxService MessageBoxService
        {
            get
            {
                // Looked up again on every access. The ShowError overloads read it twice, so a
                // missing service is logged twice.
                var service = ServiceLocator.Get<IMessageBoxService>();
                if (service == null)
                {
                    var message = LogResources.NoRegisteredServiceText;
                    Logs.Error(message);
                }
                return service;
            }
        }

        /// <summary>
        /// Override to perform an Unload action on the object by
        /// clearing properties and unhooking events.
        /// </summary>
        protected virtual void DoUnload()
        {
        }

        /// <summary>
        /// Displays a wait message in the Status Wait Popup.
        /// Returns a Guid reference that can be used to remove this status message
        /// </summary>
        /// <param name="waitMessage">Message to display</param>
        /// <returns>Guid</returns>
        protected Guid ShowWaitMessage(string waitMessage)
        {
            // With no TopView a throwaway Guid is returned, so callers can always pass it to
            // HideWaitMessage, which then does nothing.
            if (TopView == null)
                return Guid.NewGuid();
            return TopView.ShowWaitMessage(waitMessage);
        }

        /// <summary>
        /// Hides a wait message popup based on the Guid assigned from Sh
        /// </summary>
        /// <param name="guid">Guid (see ShowStatus)</param>
        protected void HideWaitMessage(Guid guid)
        {
            if (TopView == null)
                return;
            TopView.HideWaitMessage(guid);
        }

        /// <summary>
        /// Shared error display routine
        /// </summary>
        /// <param name="caption">Caption to display</param>
        /// <param name="message">Message to display</param>
        /// <param name="exception">optionally an exception which provides the message.</param>
        protected void ShowError(string caption, string message, Exception exception)
        {
            // The message box service always receives a non-null exception.
            if (exception == null)
                exception = new Exception(message);
            if (MessageBoxService != null)
                MessageBoxService.ShowError(caption, message, exception);
            else
            {
                // With no service, the error throws unless NoExpectionOnShowError is set; if it is
                // set, the error is dropped.
                if (!NoExpectionOnShowError)
                    throw new Exception(message);
            }
        }

        /// <summary>
        /// Shared error display routine
        /// </summary>
        /// <param name="caption">Caption to display</param>
        /// <param name="message">Message to display</param>
        /// <param name="details">optional details that should be displayed - maybe null</param>
        protected void ShowError(string caption, string message, string details = null)
        {
            if (MessageBoxService != null)
                MessageBoxService.ShowError(caption, message, details);
            else
            {
                if (!NoExpectionOnShowError)
                    throw new Exception(message);
            }
        }

        /// <summary>
        /// Displays a warning message
        /// </summary>
        /// <param name="message">Message to display</param>
        protected void ShowWarning(string message)
        {
            // Dropped when no service is registered.
            if (MessageBoxService != null)
                MessageBoxService.ShowWarning(message);
        }

        /// <summary>
        /// Shared error display routine
        /// </summary>
        /// <param name="caption">Caption to display in message box.</param>
        /// <param name="message">Message to display in message box.</param>
        /// <param name="yesNoQuestion">Set to true for yes/no buttons or false for OK/Cancel buttons.</param>
        protected bool GetConfirmation(string caption, string message, bool yesNoQuestion = false)
        {
            if (MessageBoxService != null)
                return MessageBoxService.ShowMessageWithConfirmation(caption, message, yesNoQuestion ? MessageBoxButton.YesNo : MessageBoxButton.OKCancel);
            // With no service, the answer counts as declined.
            return false;
        }

        /// <summary>
        /// Uses the BackgroundWorker to make an async call and handle
        /// the result back on the UI thread.
        /// </summary>
        /// <param name="waitMessage">Message to display on the wait message popup. Specify null to not display any message</param>
        /// <param name="errorMessage">Error message when the call fails.</param>
        /// <param name="serviceCallFunction">ServiceCall/Background work function</param>
        /// <param name="completionAction">Inovoked when the call completes. Takes the result value as an input</param>
        /// <param name="errorFunction">Pre-error handling and return display exception</param>
        protected void AsyncCall<TResult>(
            string waitMessage,
            string errorMessage,
            Func<TResult> serviceCallFunction,
            Action<TResult> completionAction,
            Func<Exception, Exception> errorFunction = null)
        {
            // Placeholder value until a wait message is actually shown.
            var waitMessageGuid = Guid.NewGuid();
            Exception callException = null;

            // Runs on the calling thread: exceptions reach the caller, no wait message is shown,
            // and ServiceException is not touched.
            if (NoAsyncServiceCalls)
            {
                var result = serviceCallFunction();
                completionAction.Invoke(result);
                return;
            }

            var bw = new BackgroundWorker();
            bw.DoWork += (sender, e) =>
            {
                try
                {
                    e.Result = serviceCallFunction();
                }
                catch (Exception ex)
                {
                    // Stored per call, and reported from the completed handler.
                    callException = ex;
                }
            };
            // BackgroundWorker raises this on the thread that called RunWorkerAsync when that
            // thread has a synchronization context, such as the UI thread.
            bw.RunWorkerCompleted += (sender, e) =>
            {
                if (waitMessage != null)
                    HideWaitMessage(waitMessageGuid);

                if (callException != null)
                {
                    ServiceException = callException;
                    // errorFunction can replace the exception, or return null to suppress the
                    // error display.
                    var ex2 = errorFunction != null ? errorFunction(callException) : callException;
                    if (ex2 != null)
                        ShowError(errorMessage ?? MainResources.ValueErrorText, ex2.Message, ex2);
                    return;
                }

                // Reached only on success. completionAction never runs after a failure.
                completionAction.Invoke((TResult)e.Result);
            };

            // Reset before starting, so an exception from an earlier call is not reported for this
            // one.
            ServiceException = null;

            // Only a non-empty message shows the popup.
            if (!string.IsNullOrEmpty(waitMessage))
                waitMessageGuid = ShowWaitMessage(waitMessage);
            bw.RunWorkerAsync(null);
        }


        /// <summary>
        /// Handles a bulk plurarlized async call and monitors for errors on any of the calls while 
        /// invoking the error handling process only after all calls have been made. Any error results
        /// in a final error message after all calls are made to display the error
        /// </summary>
        /// <param name="waitMessage"></param>
        /// <param name="errorMessage"></param>
        /// <param name="list"></param>
        /// <param name="serviceCallFunction"></param>
        /// <param name="completionAction"></param>
        /// <param name="errorFunction"></param>
        protected void AsyncCall<TItem, TResult>(
            string waitMessage,
            string errorMessage,
            IEnumerable<TItem> list,
            Func<TItem, TResult> serviceCallFunction,
            Action<IEnumerable<TItem>, List<TResult>> completionAction,
            Func<List<Exception>, Exception> errorFunction = null)
        {
            var waitMessageGuid = Guid.NewGuid();

            // *** Handle synchronous call (for testing)
            if (NoAsyncServiceCalls)
            {
                var completedList = new List<TItem>();
                var resultList = new List<TResult>();
                // Synchronous path: the first exception stops the loop and propagates, and
                // completionAction does not run.
                list.Apply(item =>
                {
                    var result = serviceCallFunction(item);
                    resultList.Add(result);
                    completedList.Add(item);
                });

                completionAction.Invoke(completedList, resultList);
                return;
            }

            // *** Handle async call
            var bw = new BackgroundWorker();
            bw.DoWork += (sender, e) =>
            {
                // *** Perform the data background operation (calls the Dispatcher)

                var completedList = new List<TItem>();
                var resultList = new List<TResult>();
                var exceptionList = new List<Exception>();
                list.Apply(item =>
                {
                    // Each item fails on its own. A failing item is left out of both lists, so
                    // completedList[i] always pairs with resultList[i]. Example: for A, B, C where
                    // B throws, the lists hold A, C and rA, rC, and one exception is recorded.
                    try
                    {
                        var result = serviceCallFunction(item);
                        resultList.Add(result);
                        completedList.Add(item);
                    }
                    catch (Exception ex)
                    {
                        exceptionList.Add(ex);
                    }
                });

                // e.Result holds a single object, so the three lists are packed at indexes 0, 1
                // and 2, which the completed handler reads back.
                e.Result = new object[] { completedList, resultList, exceptionList };
            };

            // ** Form closure operations (update UI control)
            bw.RunWorkerCompleted += (sender, e) =>
            {
                if (waitMessage != null)
                    HideWaitMessage(waitMessageGuid);

                var args = (object[])e.Result;
                var completedList = (List<TItem>)args[0];
                var resultList = (List<TResult>)args[1];
                var exceptions = (List<Exception>)args[2];
                // Any failure skips completionAction, and the results of the items that succeeded
                // are discarded.
                if (exceptions.Count > 0)
                {
                    Exception ex;
                    if (errorFunction != null)
                        ex = errorFunction(exceptions);
                    else
                    {
                        ex = exceptions[0];
                        // errorMessage is used as a format string, with {0} taking the one-item or
                        // many-items text. This formatted message goes only into ServiceException;
                        // the box shows the first exception's message.
                        var message = string.Format(errorMessage ?? MainResources.ValueErrorText, exceptions.Count == 1 ? MainResources.ValueOneItemText : MainResources.ValueMultipleItemsText);
                        ServiceException = new Exception(message, ex);
                    }

                    if (ex != null)
                        ShowError(errorMessage, ex.Message, ex);
                    return;
                }

                completionAction.Invoke(completedList, resultList);
            };

            // *** Force up front to null ServiceException
            ServiceException = null;

            // *** If a wait message is set display the wait popup
            if (!string.IsNullOrEmpty(waitMessage))
                waitMessageGuid = ShowWaitMessage(waitMessage);
            bw.RunWorkerAsync(null);

        }


        /// <summary>
        /// Invokes a delayed action - delayed through Dispatcher. Useful primarily for UI actions
        /// where the action needs to be delayed a bit (only a little!) to ensure that databinding
        /// and control resizes and redrawns have occured before the action is executed.
        /// </summary>
        /// <param name="action">Code to execute</param>
        protected void InvokeDelayedAction(System.Action action)
        {
            // SystemIdle runs the action after pending binding, layout and render work. Without an
            // Application, as in unit tests, it runs immediately on the caller's thread.
            if (Application.Current != null)
                Application.Current.Dispatcher.InvokeAsync(action, DispatcherPriority.SystemIdle);
            else
                action();
        }

        protected void InvokeAction(System.Action action)
        {
            // Unlike InvokeDelayedAction, this blocks the caller until the action has run.
            if (Application.Current != null)
                Application.Current.Dispatcher.Invoke(action, DispatcherPriority.SystemIdle);
            else
                action();
        }
        #endregion
    }
}
