/*
 * Contract for a service that is initialized with a name string through Initialize.
 */
namespace Intel.NORLAVEX.Common.Interfaces
{
    public interface IRegisteredService
    {
        void Initialize(string name);
    }
}
