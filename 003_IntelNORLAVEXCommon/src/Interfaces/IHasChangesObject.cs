/*
 * Contract for an object that exposes a settable HasChanges flag.
 */
namespace Intel.NORLAVEX.Common.Interfaces
{
    public interface IHasChangesObject
    {
        bool HasChanges { get; set;  }
    }
}
