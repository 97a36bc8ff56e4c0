/*
 * Exported task manager that keeps current tasks in a synchronized collection. It raises an Add
 * notification for each new task and drops a task when it reports TaskFinished. Removals raise no
 * notification, so listeners learn of completion from the tasks themselves.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Threading;

namespace Intel.NORLAVEX.Framework
{
    [Export(typeof(ITaskManager))]
    public class TaskManager: ITaskManager
    {
        /// <summary>
        /// SynchronizedCollection locks internally on its SyncRoot, so adds and removes from
        /// different threads do not interleave.
        /// </summary>
        private ICollection<ITask> _Tasks = new SynchronizedCollection<ITask>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public IEnumerable<ITask> Tasks
        {
            get
            {
                // Copies under the same lock, so callers enumerate a snapshot unaffected by tasks
                // finishing concurrently.
                lock (((System.Collections.ICollection)_Tasks).SyncRoot)
                {
                    return new List<ITask>(_Tasks);
                }
            }
        }

        public TaskManager()
        {

        }

        public void AddTask(ITask task)
        {
            // The task is stored and its finish hooked before listeners are told, so a listener
            // reading Tasks already sees it.
            this._Tasks.Add(task);
            task.TaskFinished += OnTaskFinished;
            // Raised on the caller's thread, which is why ProgressDialogService re-queues work
            // onto the UI dispatcher.
            OnCollectionChanged(NotifyCollectionChangedAction.Add, task);
        }

        private void RemoveTask(ITask task)
        {
            this._Tasks.Remove(task);
        }

        private void OnTaskFinished(ITask task)
        {
            RemoveTask(task);
        }

        private void OnCollectionChanged(NotifyCollectionChangedAction action, ITask task)
        {
            if (CollectionChanged != null)
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, task));
        }

    }

}
