/*
 * Represents a workspace folder that pairs a ThermalSimulation, made of a power profile and a
 * thermal management policy, with a results item kept in its first child slot. Create builds the
 * folder under a parent's base directory and attaches it to that parent. Copying passes both
 * settings on to the destination folder. SaveState writes each setting as a child element whose
 * Path attribute is relative to the owning project. RestoreState reads those elements back into
 * new ConfigFile objects before the base class restores the rest, so the element names and the
 * "None" marker must match on both sides.
 */
using System.Xml;
using System.IO;


using Intel.NORLAVEX.Framework.DocumentModel;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;

namespace Intel.NORLAVEX.TTC.Models.DocumentModel
{
    public class SimulationFolder : Folder
    {
        
        /// <summary>
        /// Registered with the item type registry under the "folder/simulation" key when the class
        /// is first used, with an empty second argument where the policy type passes "*.xml".
        /// </summary>
        public static readonly ItemType ITEM_TYPE = ItemType.Register("folder/simulation", "", "/Common;component/Images/16x16/applications-other.png" );

        /// <summary>
        /// Gets the simulation settings (power profile and thermal policy) of this folder
        /// </summary>
        /// 
        public ThermalSimulation Simulation { get; protected set; }

        /// <summary>
        /// Gets or sets the results item, which is kept as the first child of this folder
        /// </summary>
        /// 
        public SimulationResultsItem SimulationResults
        {
            // Returns null when the folder has no children yet, and also when the first child is
            // some other item type, because the as-cast then yields null.
            get
            {
                // am i missing my results?
                if (Children.Count == 0)
                    return null;

                return Children[0] as SimulationResultsItem;
            }
            // On an empty folder the value is appended, which puts it at index 0. Otherwise it
            // replaces whatever child was first, and that child drops out of the list.
            set
            {
                if (Children.Count == 0)
                {
                    Children.Add(value);
                }
                else
                {
                    Children[0] = value;
                }
            }
        }

        public SimulationFolder()
            : base(SimulationFolder.ITEM_TYPE)
        {
            // Starting with an empty ThermalSimulation lets SaveState and CopyAssociatedData read
            // its members without a null check on Simulation itself.
            this.Simulation = new ThermalSimulation();
            this.SetAttributes(IWorkspaceItemAttributes.IS_EDITABLE_ITEM | IWorkspaceItemAttributes.CAN_REMOVE);
        }

        public static SimulationFolder Create(IFolder parent, string name)
        {
            SimulationFolder newSimulationFolder = new SimulationFolder();

            // The folder's path is the parent's base directory plus the name: base directory Proj
            // with name Sim1 gives Proj\Sim1.
            string newFullPath = Path.Combine(parent.BaseDirectory, name);

            // This calls the instance Create inherited from Folder, not this static method, and it
            // runs before the folder joins the parent's children.
            newSimulationFolder.Create(newFullPath);
            parent.Children.Add(newSimulationFolder);
            return newSimulationFolder;
        }

        protected override bool CopyAssociatedData(IFolder dest_folder, IWorkspaceItem dest_item)
        {
            // If the base copy fails, the simulation settings are not copied and false is passed
            // back to the caller.
            if (base.CopyAssociatedData(dest_folder, dest_item) == false)
                return false;

            SimulationFolder dest_simulationfolder = dest_item as SimulationFolder;

            // The destination gets the same PowerProfile and policy objects assigned as they are,
            // and no new ConfigFile is built here.
            dest_simulationfolder.Simulation.PowerProfile = this.Simulation.PowerProfile;
            dest_simulationfolder.Simulation.ThermalManagementPolicy = this.Simulation.ThermalManagementPolicy;

            return true;
        }

        protected override XmlElement CreateXmlNode(XmlDocument doc)
        {
            return doc.CreateElement("Simulation");
        }

        protected override void SaveState(XmlElement elem)
        {
            
            // A profile with no Source writes no PowerProfile element, so RestoreState keeps the
            // profile made by the constructor.
            if (this.Simulation.PowerProfile != null && this.Simulation.PowerProfile.Source != null )
            {
                XmlElement powerProfileElement = elem.OwnerDocument.CreateElement("PowerProfile");
                powerProfileElement.SetAttribute("Path", this.FormatRelativePath<IProject>(Simulation.PowerProfile.Source) );

                elem.AppendChild(powerProfileElement);
            }


            if (this.Simulation.ThermalManagementPolicy != null && this.Simulation.ThermalManagementPolicy.Source != null)
            {
                XmlElement thermalProjectElement = elem.OwnerDocument.CreateElement("ThermalPolicy");

                // the "None" placeholder policy is stored as is
                if (this.Simulation.ThermalManagementPolicy.Source.FullPath == "None")
                {
                    thermalProjectElement.SetAttribute("Path", "None");
                }
                else
                {
                    thermalProjectElement.SetAttribute("Path", this.FormatRelativePath<IProject>(Simulation.ThermalManagementPolicy.Source));
                }

                elem.AppendChild(thermalProjectElement);
            }

            // This element's own children are appended before the base class writes its state into
            // the same element.
            base.SaveState(elem);
        }

        protected override void RestoreState(XmlElement elem)
        {
            // A missing PowerProfile element leaves the constructor's profile untouched.
            var powerProfileElement = Serialization.GetChildElement(elem, "PowerProfile");

            if (powerProfileElement != null)
            {
				this.Simulation.PowerProfile = new Intel.NORLAVEX.Common.Models.ConfigFile(this.ParseRelativePath<IProject>(powerProfileElement.GetAttribute("Path")));
            }

            var thermalPolicyElement = Serialization.GetChildElement(elem, "ThermalPolicy");

            if (thermalPolicyElement != null)
            {
                string path = thermalPolicyElement.GetAttribute("Path");

                // The literal "None" is rebuilt as a FileSource named "None" rather than parsed as
                // a relative path, matching the branch in SaveState.
                if (path != "None")
                    this.Simulation.ThermalManagementPolicy = new Intel.NORLAVEX.Common.Models.ConfigFile(this.ParseRelativePath<IProject>(path));
                else
                    this.Simulation.ThermalManagementPolicy = new Intel.NORLAVEX.Common.Models.ConfigFile(new Intel.NORLAVEX.Common.Models.FileSource("None"));                    
            }

            base.RestoreState(elem);
        }


    }
}
