/*
 * Registers seven workspace item types with the workspace item factory, pairing each ITEM_TYPE
 * with the class to create for it. Only the thermal project's key comes from its interface type.
 * The other six read the static ITEM_TYPE field of the class itself, which runs that class's
 * static initialization first.
 */
using Intel.NORLAVEX.Framework.DocumentModel;
using Intel.NORLAVEX.TTC.Interfaces.DocumentModel;

namespace Intel.NORLAVEX.TTC.Models.DocumentModel
{
    public static class Common
    {
        /// <summary>
        /// Registers the types stored in this particular module
        /// </summary>
        public static void RegisterTypes()
        {
            IWorkspaceItemFactory.Register(IThermalProjectType.ITEM_TYPE, typeof(ThermalProject));
            IWorkspaceItemFactory.Register(SimulationFolder.ITEM_TYPE, typeof(SimulationFolder));
            IWorkspaceItemFactory.Register(SimulationResultsItem.ITEM_TYPE, typeof(SimulationResultsItem));
            IWorkspaceItemFactory.Register(PowerProfileItem.ITEM_TYPE, typeof(PowerProfileItem));
            IWorkspaceItemFactory.Register(ThermalPolicyItem.ITEM_TYPE, typeof(ThermalPolicyItem));
            IWorkspaceItemFactory.Register(PowerEnvelopeFolder.ITEM_TYPE, typeof(PowerEnvelopeFolder));
            IWorkspaceItemFactory.Register(PowerEnvelopeResultFolder.ITEM_TYPE, typeof(PowerEnvelopeResultFolder));
        }
    }
}
