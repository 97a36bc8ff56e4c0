/*
 * Represents a workspace entry for a simulation's results file, whose calculated results are
 * loaded from FullPath on first read and then cached. Assigning results points FullPath at the
 * results' own file. Removing the item deletes that file from disk before the base removal runs.
 * Create adds a new item to a SimulationFolder's children, named after the file without its
 * extension.
 */
using Intel.NORLAVEX.Framework.DocumentModel;
using Intel.NORLAVEX.Common.Utilities;
using System.Xml;
using System.IO;
using Intel.NORLAVEX.TTC.Interfaces.Results;

namespace Intel.NORLAVEX.TTC.Models.DocumentModel
{
    public class SimulationResultsItem : WorkspaceFile
    {
        public static readonly ItemType ITEM_TYPE = ItemType.Register("document/simulation-results", "", "/Common;component/Images/16x16/thermal-simulation-results.png");

        private ICalculatedResults _Results;

        public SimulationResultsItem() :
            base(ITEM_TYPE)
        {
            this.SetAttributes(IWorkspaceItemAttributes.IS_EDITABLE_ITEM | IWorkspaceItemAttributes.CAN_REMOVE);
            this.ClearAttributes(IWorkspaceItemAttributes.Readable | IWorkspaceItemAttributes.Writable);
        }

        public ICalculatedResults Results
        {
            get
            {
                // The first get builds CalculatedResults from FullPath, and later gets return the
                // cached object. If Load throws, _Results is never assigned, so the next get tries
                // again.
                if ( _Results == null )
                {
                    var results = new Intel.NORLAVEX.TTC.Models.Results.CalculatedResults();
                    results.Load(this.FullPath);
                    _Results = results;
                }

                return _Results;
            }

            set
            {
                _Results = value;

                // Setting null clears the cache but keeps FullPath, so the next get reloads from
                // the old path.
                if ( value != null )
                {
                    this.FullPath = value.FullFilePath;
                }
            }
            
        }

        public static SimulationResultsItem Create(SimulationFolder parent, string name)
        {
             // A name such as results.xml gives the Name "results" and a path under the parent's
             // base directory.
             SimulationResultsItem item = new SimulationResultsItem()
            {
                Name = System.IO.Path.GetFileNameWithoutExtension(name),
                FullPath = Path.Combine(parent.BaseDirectory, name)
            };

            // The item is appended at the end of the children list, while SimulationResults looks
            // only at index 0.
            parent.Children.Add(item);

            return item;
        }
  

        protected override XmlElement CreateXmlNode(XmlDocument doc)
        {
            return doc.CreateElement("Results");
        }

		protected override void SaveState(XmlElement elem)
		{
			base.SaveState(elem);
		}

		protected override void RestoreState(XmlElement elem)
		{
			base.RestoreState(elem);
		}

        protected override void RemoveAssociatedData()
        {
            // The file is deleted only if it exists, so an item whose file is already gone still
            // reaches the base removal.
            if (System.IO.File.Exists(this.FullPath))
            {
                System.IO.File.Delete(this.FullPath);
            }

            base.RemoveAssociatedData();
        }
    }
}
