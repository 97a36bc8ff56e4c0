/*
 * Item-type parameters that decide whether the type fits under a given parent within a given
 * project.
 */
using Intel.NORLAVEX.Framework.DocumentModel;

namespace Intel.NORLAVEX.Framework
{
    public interface IWorkspaceContextParameters : IItemTypeParameters
    {
        bool IsCompatibaleWith(IWorkspaceItem Parent, IProject Project);
    }
}
