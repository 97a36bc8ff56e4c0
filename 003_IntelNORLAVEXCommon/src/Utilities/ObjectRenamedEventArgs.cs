/*
 * Event data for a rename, holding the old and new names; only subclasses can change them after
 * construction.
 */
using System;

namespace Intel.NORLAVEX.Common.Utilities
{
    public class ObjectRenamedEventArgs : EventArgs
    {
        public string OldName { get; protected set; }
        public string NewName { get; protected set; }

        public ObjectRenamedEventArgs(string oldname, string newname) : base()
        {
            OldName = oldname;
            NewName = newname;
        }
    }
}
