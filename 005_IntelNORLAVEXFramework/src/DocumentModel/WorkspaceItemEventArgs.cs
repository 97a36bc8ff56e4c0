/*
 * Cancelable event data for workspace items, using the inherited Cancel flag.
 */
using System.ComponentModel;

namespace Intel.NORLAVEX.Framework.DocumentModel
{
    public class WorkspaceItemEventArgs : CancelEventArgs
    {
        public WorkspaceItemEventArgs()
            : base()
        {

        }
    }
}
