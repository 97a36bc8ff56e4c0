/*
 * Represents a thermal project stored as a .tdsproj file inside a folder of the same name, with an
 * optional characterization item as its first child. Platform reads and writes the
 * characterization through that item and creates the item on the first non-null assignment. Rename
 * keeps a characterization that lay under the project directory at the same relative location in
 * the renamed directory. SaveState and RestoreState store the characterization path through
 * LibraryPathResolver against BaseDirectory. Copying gives the destination a new characterization
 * item that shares the same file.
 */
namespace Intel.NORLAVEX.TTC.Models.DocumentModel
{
    using Intel.NORLAVEX.Framework.DocumentModel;
    using Intel.NORLAVEX.Framework.Library;
    using Intel.NORLAVEX.Common.Utilities;
    using System.IO;
    using System.Windows;
    using System.Xml;

    using Intel.NORLAVEX.TTC.Interfaces;
    using Intel.NORLAVEX.TTC.Models.Characterization;
    using Intel.NORLAVEX.TTC.Interfaces.Results;
    using Intel.NORLAVEX.TTC.Interfaces.DocumentModel;
    using Intel.NORLAVEX.TTC.Interfaces.Characterization;

    public class ThermalProject : Intel.NORLAVEX.Framework.DocumentModel.Project, Intel.NORLAVEX.TTC.Interfaces.DocumentModel.IThermalProject
    {    
        public ITransientCharacterization Platform
        {
            get
            {
                // Without a characterization item there is no platform; otherwise
                // GetCharacterization(false) on its file supplies the platform.
                if (this.Characterization == null)
                    return null;

                return this.Characterization.CharacterizationFile.GetCharacterization(false);

            }

            set
            {
                // A null value is ignored, so the existing characterization cannot be cleared
                // through this property.
                if (value != null)
                {
                    // The new item is assigned to Characterization and inserted at index 0 in one
                    // expression, which makes it the first child.
                    if (this.Characterization == null)
                        base.Children.Insert(0, (this.Characterization = new CharacterizationItem()));

                    ((this.Characterization) as CharacterizationItem).CharacterizationFile = new Intel.NORLAVEX.Common.Models.ConfigFile(value.Source) { ModelInstance = value };
                }
            }
        }

        public ICharacterizationItem Characterization { get; protected set; }

        public ThermalProject() 
            : base(Intel.NORLAVEX.TTC.Interfaces.DocumentModel.IThermalProjectType.ITEM_TYPE)
        {
            this.ClearAttributes( IWorkspaceItemAttributes.CAN_COPY );
        }

        public static ThermalProject Create(IFolder parent, string name)
        {
            // the file will be called MyProject.tdsproj, the corresponding folder will be called MyProject
            ThermalProject proj = new ThermalProject();
			string projPath = Path.Combine(parent.BaseDirectory, name, name + ".tdsproj");
			
			proj.Create(projPath);
			parent.Children.Add(proj);

            // the only project in the workspace gets a white color tag
            IWorkspace workspace = proj.Owner<IWorkspace>( false );

            if ( workspace != null )
            {
                // Counts every visited IProject, including the new one added above. The workspace
                // itself and items of the two folder types return SKIP instead of being counted.
                int count = 0;
                workspace.VisitSubtreeExt( item => 
                {
                    if ( item == workspace )
                        return VisitStatus.SKIP;


                    if ( item.ItemType == PredefinedTypes.FOLDER || item.ItemType == PredefinedTypes.FOLDER_BASE )
                        return VisitStatus.SKIP;
                    
                    if ( item is IProject )
                        count++;
                    
                    return VisitStatus.CONTINUE;
                });

                // With two or more projects, no tag is set here.
                if ( count == 1 )
                    proj.ColorTag = System.Windows.Media.Colors.White;
            }

			return proj;
        }

        public override bool Rename(string newname)
        {
            string relativePath = null;
            // The relative path is captured before base.Rename, against the old BaseDirectory. A
            // characterization at Old\data\c.xml with base Old gives data\c.xml, which is later
            // rejoined as New\data\c.xml. A file outside the directory keeps its absolute source.
            if (this.Characterization != null)
            {
                if (FileUtilities.IsInSubDirectory( this.Characterization.CharacterizationFile.Source.FullPath, this.BaseDirectory ) == true )
                {
                    relativePath = FileUtilities.GetRelativePath(this.Characterization.CharacterizationFile.Source.FullPath, this.BaseDirectory );
                }
            }

            // If the base rename fails, the characterization is left unchanged.
            if (!base.Rename(newname))
                return false;

            // if we had a relative path before, then we should keep the relationship after the rename
            if (relativePath != null)
            {
                // The loaded model instance moves to the new ConfigFile; only its source path
                // changes.
                var mi = this.Characterization.CharacterizationFile.ModelInstance;

                (this.Characterization as CharacterizationItem).CharacterizationFile = new Intel.NORLAVEX.Common.Models.ConfigFile(new Intel.NORLAVEX.Common.Models.FileSource(System.IO.Path.Combine(this.BaseDirectory, relativePath))) { ModelInstance = mi };
            }

            return true;
        }

		protected override void SaveState(XmlElement elem)
		{
			// Nothing is written without a source, and RestoreState then leaves Characterization
			// unset.
			if (this.Characterization != null && this.Characterization.CharacterizationFile.Source != null)
			{
				var charElem = elem.OwnerDocument.CreateElement("Characterization");
                charElem.SetAttribute("Path", LibraryPathResolver.Format(this.Characterization.CharacterizationFile.Source, this.BaseDirectory)); 
				elem.AppendChild(charElem);
			}
			base.SaveState(elem);
		}

		protected override void RestoreState(XmlElement elem)
		{
			var charElem = Serialization.GetChildElement(elem, "Characterization");

			if (charElem != null)
			{
                string path = charElem.GetAttribute("Path");

				// The path is parsed against the same BaseDirectory it was formatted against in
				// SaveState.
				var source = LibraryPathResolver.Parse(path, this.BaseDirectory );

				var platfrom = new Intel.NORLAVEX.Common.Models.ConfigFile(source);

                // Going through the Platform setter creates the characterization item as the first
                // child when needed. A null result from GetCharacterization is ignored by the
                // setter.
                this.Platform = platfrom.GetCharacterization(false);
			}

            base.RestoreState(elem);

		}

        protected override bool CopyAssociatedData(IFolder dest_folder, IWorkspaceItem dest_item)
        {
            if (base.CopyAssociatedData(dest_folder, dest_item) == false)
                return false;

            if (this.Characterization != null)
            {
                ThermalProject thermal_proj = dest_item as ThermalProject;
                // The new item reuses this project's ConfigFile object instead of building a new
                // one, and it is added as a child before Characterization is set.
                var char_item = new CharacterizationItem() { CharacterizationFile = Characterization.CharacterizationFile };
                thermal_proj.AddChild(char_item);
                thermal_proj.Characterization = char_item;
            }
            return true;
        }
    }



}
