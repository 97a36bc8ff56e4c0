/*
 * Delegate for rename events that carries the sender and ObjectRenamedEventArgs.
 */
namespace Intel.NORLAVEX.Common.Utilities
{
    public delegate void ObjectRenamedHandler(object sender, ObjectRenamedEventArgs args);
}
