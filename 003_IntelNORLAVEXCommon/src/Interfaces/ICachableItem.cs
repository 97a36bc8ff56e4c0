/*
 * Contract for an item that is notified through RemovedFromCache when it leaves a cache.
 */
namespace Intel.NORLAVEX.Common.Interfaces
{
    public interface ICachableItem
    {
        void RemovedFromCache();
    }
}
