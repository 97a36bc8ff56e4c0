/*
 * Contract for an observable task with title, status and progress that can be canceled;
 * TaskFinished is the completion event TaskManager and ProgressDialogService listen to.
 */
using System;
using System.ComponentModel;

namespace Intel.NORLAVEX.Framework
{
    public delegate void TaskHandler(ITask task);
	public interface ITask : INotifyPropertyChanged
    {
        event TaskHandler TaskFinished;

        Action<ITask> CancelCommand { get; }
        string Title { get; set; }
        string Status { get; set; }
        Double Progress { get; set; }
        bool Running { get; }
        bool Canceled { get; }

        void Cancel();
        void Finish(bool canceled = false);
    }
}
