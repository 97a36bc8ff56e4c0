/*
 * Shows a modal progress dialog whenever the imported task manager reports added tasks, binding
 * its title, label and value to the first new task. Each added task's Cancel is wired to the
 * dialog's Canceled event. Its TaskFinished is wired to a check that closes the dialog once the
 * manager lists no tasks. Calls arriving off the UI thread are re-queued on a dispatcher before
 * they touch the dialog.
 */
using Intel.NORLAVEX.Common.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Collections.Specialized;
using System.Windows.Threading;
using System.Threading;
using System.Collections;

namespace Intel.NORLAVEX.Framework
{
    public class ProgressDialogService
    {
        /// <summary>
        /// Dialog currently or last shown; it stays set after closing, so its dispatcher is reused
        /// for later re-queuing.
        /// </summary>
        ProgressDialog ProgDlg;
        ITaskManager _TaskMgr;
        [Import]
        public ITaskManager TaskMgr
        {
            get
            {
                return _TaskMgr;
            }

            set
            {
                // Unhooks the previous manager so replacing it leaves no stale subscription.
                if (_TaskMgr != null)
                {
                    _TaskMgr.CollectionChanged -= OnTaskAdded;
                }
                _TaskMgr = value;
                if (_TaskMgr != null)
                {
                    // Removing before adding keeps at most one subscription, even when the same
                    // manager is assigned again.
                    _TaskMgr.CollectionChanged -= OnTaskAdded;
                    _TaskMgr.CollectionChanged += OnTaskAdded;
                }
            }
        }

        private void OnTaskAdded(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add notifications are handled; closing is driven by each task's TaskFinished
            // instead.
            if (e.Action != NotifyCollectionChangedAction.Add)
                return;

            // Off the UI thread, the same handler is queued on a dispatcher and returns at once,
            // so the remaining steps run only on the UI thread.
            if (Thread.CurrentThread != Application.Current.Dispatcher.Thread)
            {
                var dispatcher = (ProgDlg != null) ? ProgDlg.Dispatcher : Application.Current.Dispatcher;
                dispatcher.InvokeAsync(() => OnTaskAdded(sender, e));
                return;
            }

            // Returns early when a dialog is already visible, so later tasks join the open dialog
            // without rebinding it.
            ShowProgressDialog(e.NewItems);
            foreach (ITask item in e.NewItems)
            {
                // Canceling the dialog thus cancels every task added while it was in use.
                ProgDlg.Canceled += item.Cancel;
                item.TaskFinished += OnTaskFinished;
            }

            // A task may have finished before this handler reached the dispatcher.
            ConsiderToCloseProgressDialog();
        }

        private void OnTaskFinished(ITask task)
        {
            // Detaches this task's Cancel from the dialog before checking whether anything is left
            // to wait for.
            ProgDlg.Canceled -= task.Cancel;
            ConsiderToCloseProgressDialog();
        }

        private void ConsiderToCloseProgressDialog()
        {
            if (ProgDlg == null)
                return;

            // When TaskFinished is raised off the dialog's thread, the check is re-queued on that
            // dialog's dispatcher.
            if (!ProgDlg.Dispatcher.CheckAccess())
            {
                ProgDlg.Dispatcher.InvokeAsync(ConsiderToCloseProgressDialog);
                return;
            }

            // TaskManager drops a task from this list when it finishes, so the dialog closes only
            // once no added task is still listed.
            if (_TaskMgr.Tasks.Count() == 0)
            {
                ProgDlg.CloseProgressDialog();
            }
        }

        private void ShowProgressDialog(IList list)
        {
            // A dialog already on screen is reused; a new one is created only when none exists or
            // the last one is no longer visible.
            if (ProgDlg != null && ProgDlg.IsVisible)
                return;

            ProgDlg = new ProgressDialog();
            // Only the first task of the batch drives the dialog's title, label and value; other
            // tasks are merely hooked for cancel and finish.
            var task = (ITask)list[0];
            BindTaskToProgressDialog(task);
            // Owned by the application's main window so it stays above that window.
            ProgDlg.Owner = Application.Current.MainWindow;

            ProgDlg.ShowModalDialog();
        }

        private void BindTaskToProgressDialog(ITask tsk)
        {
            // Each binding uses the task as its source and updates through the task's
            // INotifyPropertyChanged.
            this.ProgDlg.SetBinding(ProgressDialog.LabelProperty, new Binding(nameof(ITask.Status)) { Source = tsk });
            this.ProgDlg.SetBinding(ProgressDialog.TitleProperty, new Binding(nameof(ITask.Title)) { Source = tsk });
            this.ProgDlg.SetBinding(ProgressDialog.ValueProperty, new Binding(nameof(ITask.Progress)) { Source = tsk });
        }
    }
}
