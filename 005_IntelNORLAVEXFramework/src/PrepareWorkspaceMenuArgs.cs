using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

using Intel.NORLAVEX.Framework.DocumentModel;

namespace Intel.NORLAVEX.Framework
{
    /// <summary>
    /// Handed to PrepareMenu handlers: the items the menu is for, and the entries the handlers add
    /// to each region.
    /// </summary>
    public class PrepareWorkspaceMenuArgs
    {
        private List<Tuple<WorkspaceMenuRegions, int, Control>> _Entries = new List<Tuple<WorkspaceMenuRegions, int, Control>>();

        public IEnumerable<IWorkspaceItem> SelectedItems { get; private set; }

        public PrepareWorkspaceMenuArgs(IEnumerable<IWorkspaceItem> selected)
        {
            SelectedItems = selected;
        }

        /// <summary>
        /// See Priorities for the usual priority values.
        /// </summary>
        public void AddMenu(WorkspaceMenuRegions region, IEnumerable<Control> items, int priority = 0)
        {
            _Entries.AddRange(items.Select(x => Tuple.Create(region, priority, x)));
        }

        /// <summary>
        /// The entries added to the region, lower priority first and in the order added within a
        /// priority.
        /// </summary>
        public IEnumerable<Control> GetMenu(WorkspaceMenuRegions region)
        {
            return _Entries.Where(x => (x.Item1 & region) != 0).OrderBy(x => x.Item2).Select(x => x.Item3).ToList();
        }
    }
}
