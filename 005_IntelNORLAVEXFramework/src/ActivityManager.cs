/*
 * Exported through MEF as the IActivityManager, it keeps activities in one observable list. Add
 * appends as given, with no null or duplicate check, and Activities returns that same live
 * collection, so observers see later additions.
 */
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;

namespace Intel.NORLAVEX.Framework
{
    [Export(typeof(IActivityManager))]
    public class ActivityManager : IActivityManager
    {
        private ObservableCollection<IActivity> mActivities = new ObservableCollection<IActivity>();
        public IEnumerable<IActivity> Activities
        {
            get
            {
                return mActivities;
            }
        }
        public void Add(IActivity item)
        {
            mActivities.Add(item);
        }
    }
}
