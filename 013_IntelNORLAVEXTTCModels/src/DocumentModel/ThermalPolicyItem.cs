/*
 * Represents thermal management policy files in a workspace as XML items and registers their item
 * type together with an importer. Create writes a template policy's XML to name.xml under the
 * parent and then adds the item. Import copies an outside file into the workspace. When the drop
 * target is a thermal project, Import redirects the file into that project's policies subfolder
 * and uses a name chosen by PickNewName.
 */
namespace Intel.NORLAVEX.TTC.Models.DocumentModel
{
    using Intel.NORLAVEX.Framework.DocumentModel;
    using Intel.NORLAVEX.Common.Utilities;
    using System.IO;
    using System.Xml;
    using Intel.NORLAVEX.TTC.Interfaces.DocumentModel;
    using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;


    public class ThermalPolicyItem : WorkspaceFile
    {
        public static ItemType ITEM_TYPE;

        /// <summary>
        /// The static constructor runs before the first ThermalPolicyItem is built. ITEM_TYPE, its
        /// parameters and the Import hook are therefore set before any instance passes ITEM_TYPE to
        /// the base constructor.
        /// </summary>
        static ThermalPolicyItem()
        {

            ITEM_TYPE = ItemType.Register("document/thermal-management-policy", "*.xml", "/Common;component/Images/16x16/thermal-policy.png");
            ITEM_TYPE.Parameters = new IItemTypeParameters[] { new XmlItemTypeParameters("ThermalManagementPolicy"), new ThermalProjectWorkspaceContextParameters() };
            ITEM_TYPE.Import = new WorkspaceItemImport(Import);
            ITEM_TYPE.ImportDisplayName = "Thermal Policies";
        }
        
        public ThermalPolicyItem() :
            base(ThermalPolicyItem.ITEM_TYPE)
        {
        }

        public static ThermalPolicyItem Create(IFolder parent, string name, IThermalManagementPolicy template)
        {
            ThermalPolicyItem item = new ThermalPolicyItem()
            {
                FullPath = Path.Combine(parent.BaseDirectory, name + ".xml"),
                Name = name,
            };

            // The file is written before the item is added, so the parent receives an item whose
            // file already exists. Any file already at that path is overwritten.
            File.WriteAllText(item.FullPath, template.ToXml() );

	        // add the item to the parent
	        parent.AddChild(item);

	        return item;
         }

        private static void Import(IWorkspaceItem parent, string SourcePath)
        {
            // The cast throws if the drop target is not a folder.
            IFolder folder = (IFolder)parent;

            // if they drop it on a project, drill in to the policies folder
            if (folder is IThermalProject)
            {
                // The subfolder is looked up by its display name and created on the first import
                // if it is absent.
                IFolder policyFolder = folder.GetChild("Thermal Management Policies") as IFolder;
                if (policyFolder == null)
                    policyFolder = Folder.Create(folder, "Thermal Management Policies");


                folder = policyFolder;
            }


            string newName = FileUtilities.PickNewName(folder.BaseDirectory, Path.GetFileName(SourcePath));

            string newFullPath = System.IO.Path.Combine(folder.BaseDirectory, newName);
            // Overwrite is true, so any file already at newFullPath is replaced by the copy.
            System.IO.File.Copy(SourcePath, newFullPath, true);

            // Name drops the extension: policy.xml becomes policy, while FullPath keeps the full
            // file name.
            ThermalPolicyItem item = new ThermalPolicyItem()
            {
                Name = System.IO.Path.GetFileNameWithoutExtension(newName),
                FullPath = newFullPath
            };

            folder.AddChild(item);
        }

		protected override XmlElement CreateXmlNode(XmlDocument doc)
		{
			return doc.CreateElement("ThermalPolicy");
		}

    }
}
