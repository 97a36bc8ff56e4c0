/*
 * Contract for a list of current tasks that raises collection-change notifications when tasks are
 * added.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Intel.NORLAVEX.Framework
{
    public interface ITaskManager: INotifyCollectionChanged
    {
        IEnumerable<ITask> Tasks { get; }

        void AddTask(ITask task);
    }
}
