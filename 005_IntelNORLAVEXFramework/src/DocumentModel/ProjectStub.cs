using System.Collections.Generic;
using Intel.NORLAVEX.Common.Utilities;
using System.IO;

namespace Intel.NORLAVEX.Framework.DocumentModel
{
    /// <summary>
    /// Stands in for a project in place of its real type, keeping the original type and location.
    /// </summary>
    public class ProjectStub : WorkspaceItem
    {
        /// <summary>
        /// The type of the resource it stubbedout
        /// </summary>
        public ItemType OriginalType
        {
            get;
            set;
        }

        /// <summary>
        /// Original location
        /// </summary>
        public string OriginalPath
        {
            get;
            set;
        }
        
        public ProjectStub(): base(PredefinedTypes.PROJECT_STUB)
        {

        }

        public override bool Remove(bool force)
        {
            bool removed = base.Remove(force);
            if (!removed)
            {
                return removed;
            }

            try
            {
                // Once the stub is removed, the whole directory containing OriginalPath is
                // deleted, and errors are ignored.
                string path = Path.GetDirectoryName(OriginalPath);
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch
            {
                
            }

            return removed;
        }
    }
}
