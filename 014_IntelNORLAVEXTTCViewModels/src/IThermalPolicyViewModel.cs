/*
 * Declares a view model contract exposing a transient characterization that can be assigned
 * directly or replaced through an update method.
 */
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.TTC.Interfaces;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;

namespace Intel.NORLAVEX.TTC.ViewModels
{
    public interface IThermalPolicyViewModel
    {
        ITransientCharacterization Characterization { get; set; }
        void UpdateCharacterization(ITransientCharacterization characterization);
    }
}
