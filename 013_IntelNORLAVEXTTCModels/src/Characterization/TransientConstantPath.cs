/*
 * Groups transient constant nodes under one location, and lets callers list them through the
 * interface or find one by its source name.
 */
using System.Collections.Generic;
using System.Linq;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;

namespace Intel.NORLAVEX.TTC.Models.Characterization
{
    public class TransientConstantPath : ITransientConstantPath
    {
        public string Location { get; set; }

        public List<TransientConstantNode> Nodes { get; set; }

        List<ITransientConstantNode> ITransientConstantPath.GetNodes()
        {
            return Nodes.Select(item => (ITransientConstantNode)item).ToList();
        }

        public ITransientConstantNode GetNode(string source)
        {
            // List.Find returns the first node whose Source matches exactly, or null if none
            // matches.
            return Nodes.Find(item => item.Source == source);
        }
    }
}
