/*
 * Names a set of transient constants and gives its type and paths. The interface list is a new
 * list of the same path objects, so changing that list leaves Paths as it is.
 */
using System.Collections.Generic;
using System.Linq;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Enums;

namespace Intel.NORLAVEX.TTC.Models.Characterization
{
    public class TransientConstants : ITransientConstants
    {
        public string Name { get; set; }

        public TransientConstantsType Type { get; set; }

        public List<TransientConstantPath> Paths { get; set; }

        public List<ITransientConstantPath> GetTransientConstantPathList()
        {
            return Paths.Select(item => (ITransientConstantPath)item).ToList();
        }
    }
}
