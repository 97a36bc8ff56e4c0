/*
 * Keeps a workspace as a root folder of projects, backed by an XML file that lists each project's
 * name, type and path relative to the file's directory. Create writes an empty skeleton file and
 * resets the folder. Open parses the file into unopened project objects, then opens each one and
 * swaps any that fail for a ProjectStub. Save writes every project first and then rewrites the
 * file, writing stubs back with their original path and type. ItemType is a static registry of
 * item types keyed by name, which the loader uses to pick the object to create for each listed
 * project.
 */
namespace Intel.NORLAVEX.Framework.DocumentModel
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Linq;
	using System.Xml;
	using System.Xml.Serialization;
	using System.IO;
	
	using Intel.NORLAVEX.Common.Utilities;

	[Export(typeof(IWorkspace))]
	public class Workspace : Folder, IWorkspace
	{	
		public event WorkspaceResetHandler WorkspaceReset;
		public event WorkspaceItemEventHandler ItemModified;
		
		/// <summary>
		/// The directory holding the workspace file; SaveWorkspaceFile makes project paths relative
		/// to it, and OpenWorkspaceFile resolves them against that same directory.
		/// </summary>
		public override string BaseDirectory
		{
			get 
			{ 
				return System.IO.Path.GetDirectoryName(FullPath);
			}
		}
		
		IWorkspaceItem _ActiveItem;
		public IWorkspaceItem ActiveItem
		{
			get{ return _ActiveItem; }
			// The Unloaded subscription moves from the old item to the new one, so unloading the
			// current active item clears it through OnActiveItemRemoved; assigning the same item
			// again raises no change notification.
			set 
			{ 
				if(value != _ActiveItem)
				{
					if(_ActiveItem != null)
					{
						_ActiveItem.Unloaded -= OnActiveItemRemoved;
					}
					
					_ActiveItem = value;
					
					if(_ActiveItem != null)
					{
						_ActiveItem.Unloaded += OnActiveItemRemoved;
					}
					
					OnPropertyChanged("ActiveItem");
				}
			}
		}

		public Workspace() : base(PredefinedTypes.WORKSPACE)
		{
			Name = "Workspace";
			
			this.ClearAttributes(IWorkspaceItemAttributes.CAN_REMOVE);
		}
		
		/// <summary>
		/// With dir "C:\w" and name "A", create_dir true gives C:\w\A\A.tdsws and false gives
		/// C:\w\A.tdsws.
		/// </summary>
		public void Create(string dir, string name, bool create_dir = true)
		{
			string path;
			
			if(create_dir)
			{
				path = System.IO.Path.Combine(dir, name, name + ".tdsws");
			}
			else
			{
				path = System.IO.Path.Combine(dir, name + ".tdsws");
			}
			
			Create(path);
		}
		
		/// <summary>
		/// Missing directories are created, and any existing file at the path is overwritten with
		/// an empty Projects list; no projects are loaded, and Clear then resets the in-memory
		/// children.
		/// </summary>
		public void Create(string path)
		{
			//make this an absolute path
			path = System.IO.Path.GetFullPath(path);
			
			//create the folder
			string containing_directory = System.IO.Path.GetDirectoryName(path);

			if(!System.IO.Directory.Exists(containing_directory))
			{
				System.IO.Directory.CreateDirectory(containing_directory);
			}
			
			//create the file
			System.IO.File.WriteAllText(path, "<Workspace>\n<Projects></Projects>\n</Workspace>\n");
			
			FullPath = path;
			
			Clear();
		}
		
		/// <summary>
		/// ActiveItem is nulled first so its Unloaded handler is detached before the children go;
		/// Modified is reset after base.Clear and before WorkspaceReset, so handlers see an
		/// unmodified workspace.
		/// </summary>
		public override void Clear()
		{
			ActiveItem = null;
			
			base.Clear();
			
			Modified = false;
			
			if(WorkspaceReset != null)
			{
				WorkspaceReset(this);
			}
		}
		
		public void Open(string path)
		{
			path = System.IO.Path.GetFullPath(path);
			
			OpenWorkspaceFile(path);
			
			// An index loop is used so a failed project can be replaced in place in Children.
			for(int i = 0; i != Children.Count; ++i)
			{
				IProject proj = Children[i] as IProject;
				
				if(proj != null)
				{
					try
					{
						proj.Open(proj.FullPath);
					}
					catch
					{
						//This will replace the project with a ProjectStub
						Children[i] = new ProjectStub() { Name = proj.Name, OriginalType = proj.ItemType, OriginalPath = proj.FullPath };
					}
				}
			}
		}
		
		/// <summary>
		/// Modified becomes false only after every project and the workspace file were saved; an
		/// exception from any of them leaves it set.
		/// </summary>
		public void Save()
		{
			if(string.IsNullOrEmpty(FullPath))
			{
				throw new ArgumentNullException("FullPath");
			}
			
			foreach(var child in Children)
			{
				IProject proj = child as IProject;
				
				if(proj != null)
				{
					proj.Save();
				}
			}
			
			SaveWorkspaceFile(FullPath);
			Modified = false;
		}
		
		/// <summary>
		/// Raised with the item as sender; with no subscribers nothing happens.
		/// </summary>
		public void NotifyItemModified(IWorkspaceItem item)
		{
			if(ItemModified != null)
			{
				ItemModified(item, new WorkspaceItemEventArgs());
			}
		}
			
		void OpenWorkspaceFile(string path)
		{
			string directory = System.IO.Path.GetDirectoryName(path);
			
			XmlDocument doc = new XmlDocument();
			// With no resolver, Load does not fetch external resources such as DTDs referenced by
			// the file.
			doc.XmlResolver = null;
			
			doc.Load(path);
			
			XmlElement workspace_node = Intel.NORLAVEX.Framework.DocumentModel.Serialization.GetChildElement(doc, "Workspace");
			
			// Both format checks run before Clear, so a malformed file throws and leaves the
			// current children untouched.
			if(workspace_node == null)
			{
				throw new Exception("Couldn't find Workspace definition in " + path);
			}
			
			XmlElement projects_node = Serialization.GetChildElement(workspace_node, "Projects");
			
			if(projects_node == null)
			{
				throw new Exception("Incorrect workspace file format");
			}
			
			Clear();
						
			// Non-element nodes such as whitespace and comments are skipped; GetAttribute returns
			// an empty string for a missing attribute.
			for(int i = 0; i != projects_node.ChildNodes.Count; ++i)
			{
				if(projects_node.ChildNodes[i].NodeType == XmlNodeType.Element)
				{
					XmlElement project_element = projects_node.ChildNodes[i] as XmlElement;
					
					string name = project_element.GetAttribute("Name");
					string type = project_element.GetAttribute("Type");
					string path2 = project_element.GetAttribute("Path");
					
					ItemType item_type = ItemType.Get(type);
					
					// An unregistered or missing Type falls back to the PROJECT type, and a
					// factory result that is not an IProject falls back to a plain Project.
					if(item_type == null)
					{
						item_type = PredefinedTypes.PROJECT;
					}
					
					IProject item = IWorkspaceItemFactory.CreateItem(item_type) as IProject;
					
					if(item == null)
					{
						item = new Project();
					}
					
					item.Name = name;
					// Path.Combine returns path2 unchanged when it is already rooted, so absolute
					// paths in the file are kept as they are.
					item.FullPath = Path.Combine(directory, path2);
					
					this.Children.Add(item);
				}
			}
			
			FullPath = path;
			
			Modified = false;
		}
			
		void SaveWorkspaceFile(string file)
		{
			XmlDocument doc = new XmlDocument();
			
			XmlElement wksp_node = doc.CreateElement("Workspace");
			doc.AppendChild(wksp_node);
			
			//create the projects node
			XmlElement projects = doc.CreateElement("Projects");
			wksp_node.AppendChild(projects);
			
			foreach(var project in Children)
			{
				string path, type;
				
				var proj = project as IProject;
				
				// Children that are neither IProject nor ProjectStub are not written, and entries
				// whose path is null are left out as well.
				if(proj == null)
				{
					var stub = project as ProjectStub;
					
					if(stub == null)
					{
						continue;
					}
					
					path = stub.OriginalPath;
					type = stub.OriginalType.Name;
				}
				else
				{
					path = proj.FullPath;
					type = proj.ItemType.Name;
				}
				
				if(path != null)
				{
					var p = doc.CreateElement("Project");
					
					p.SetAttribute("Name", project.Name);
					p.SetAttribute("Path", FileUtilities.GetRelativePath(path, BaseDirectory));
					p.SetAttribute("Type", type);
					
					projects.AppendChild(p);
				}
			}
			
			doc.Save(file);
		}
		
		/// <summary>
		/// Clears the active item only if the unloaded item is still the active one.
		/// </summary>
		void OnActiveItemRemoved(IWorkspaceItem item, WorkspaceItemEventArgs e)
		{
			if(item == ActiveItem)
			{
				ActiveItem = null;
			}
		}
	}

	/// <summary>
	/// Describes a kind of workspace item; Register keeps one shared instance per name in the
	/// static Registry.
	/// </summary>
	public class ItemType
	{
		static Dictionary<string, ItemType> Registry = new Dictionary<string, ItemType>();
		
		WorkspaceItemImport _Import;
		
		string _ImportDisplayName;
		
		public string Name { get; protected set; }
		
		public string Extension { get; protected set; }
		
		public string IconPath { get; set; }
		
		public IItemTypeParameters[] Parameters { get; set; }
		
		public WorkspaceItemImport Import 
		{ 
			get { return _Import; }
			set { _Import = value; }
		}
		
		/// <summary>
		/// Falls back to Name while no display name has been set.
		/// </summary>
		public string ImportDisplayName
		{
			get 
			{ 
				if(_ImportDisplayName == null)
				{
					return Name;
				}
				
				return _ImportDisplayName; 
			}
			set { _ImportDisplayName = value; }
		}
		
		private ItemType(string name, string filetype, string icon_path)
		{
			Name = name;
			Extension = filetype;
			IconPath = icon_path;
			
			// initialize empty parameters list
			Parameters = new IItemTypeParameters[]{};
		}
		
		/// <summary>
		/// Copies only the name, extension and icon path; Parameters, Import and ImportDisplayName
		/// start at their defaults, and the copy is not added to Registry.
		/// </summary>
		public ItemType(ItemType itemtype) : this(itemtype.Name, itemtype.Extension, itemtype.IconPath)
		{
		}
		
		/// <summary>
		/// The first registration of a name wins: later calls with that name return the existing
		/// instance and ignore the new extension and icon path.
		/// </summary>
		public static ItemType Register(string name, string ext, string icon_path)
		{
			if(Registry.ContainsKey(name))
			{
				return Registry[name];
			}
			else
			{
				return Registry[name] = new ItemType(name, ext, icon_path);
			}
		}
		
		public static IEnumerable<ItemType> ListTypes()
		{
			return Registry.Select(x => x.Value);
		}
		
		/// <summary>
		/// Returns null for an unregistered name.
		/// </summary>
		public static ItemType Get(string name)
		{
			ItemType ret = null;
			
			Registry.TryGetValue(name, out ret);
			
			return ret;
		}

        /// <summary>
        /// Matches by extension using ordinal, case-sensitive string equality. Registered Extension
        /// values pass through Path.GetExtension, so "*.c" compares as ".c". For "x.c" with two
        /// ".c" types, each type's IFileItemTypeParameters.FileMatch decides, and only exactly one
        /// match is returned. A path with no extension, no match, or an ambiguous result gives
        /// null.
        /// </summary>
        public static ItemType IdentifyFileType(string FilePath)
        {
            string FileExtension = Path.GetExtension(FilePath);

            if (FileExtension == string.Empty)
            {
                return null;
            }

            // filter types with same extension as the input file
            var FilteredResults = ItemType.Registry.Where(x => (FileExtension == Path.GetExtension(x.Value.Extension)));

            if (FilteredResults.Count() == 0)
            {
                return null;
            }

            if(FilteredResults.Count() == 1)
            {
                // for a single match, match extension only
                KeyValuePair<string, ItemType> regX = FilteredResults.First();
                return regX.Value;
            }

            // for repeated extensions ("*.c" for C files and "*.c" for C Plus Plus)
            var RegExFilterResults = FilteredResults.Where(RegistryItem=>
            {
                // find if there is any IFileItemTypeParameters object in the parameters collection
                IFileItemTypeParameters Param = RegistryItem.Value.Parameters.FirstOrDefault(param=>(param is IFileItemTypeParameters)) as IFileItemTypeParameters;

                // A type with no IFileItemTypeParameters entry cannot win a tie between repeated
                // extensions.
                if (Param == null)
                {
                    return false;
                }

                // use parameter provided "FileMatch" function
                return Param.FileMatch(FilePath);
            });

            if (RegExFilterResults.Count() == 1)
            {
                return RegExFilterResults.First().Value;
            }

            return null;
        }
    }
}
