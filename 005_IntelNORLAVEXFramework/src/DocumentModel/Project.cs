/*
 * Project is a Folder stored as an XML project file: FullPath is the file, and BaseDirectory is
 * the directory holding it, so children live beside the file. Create prepares the directory,
 * empties the tree and writes the file; Save writes the file and clears Modified across the tree;
 * Open loads and deserializes it. Rename moves the directory and renames the file to match.
 */
using System;
using Intel.NORLAVEX.Common.Utilities;
using System.IO;
using System.Xml;
using System.Windows.Media;

namespace Intel.NORLAVEX.Framework.DocumentModel
{
    public class Project : Folder, IProject
    {
        private Color _ColorTag;
        public Color ColorTag
        {
            get { return _ColorTag; }
            // Notifies and marks Modified only when the value really changes.
            set
            {
                if (value != _ColorTag)
                {
                    _ColorTag = value;
                    OnPropertyChanged("ColorTag");
                    Modified = true;
                }
            }
        }

        public Project() : this(PredefinedTypes.PROJECT)
        {
        }

        public Project(ItemType type)
            : base(type)
        {
            Random gen = new Random();
            // Each component comes from Next(255), so it lies in 0–254; RestoreState replaces it
            // with any saved ColorTag.
            this.ColorTag = Color.FromRgb((byte)gen.Next(255), (byte)gen.Next(255), (byte)gen.Next(255));
        }

        public override string BaseDirectory
        {
            get
            {
                // Example: FullPath C:\ws\demo\demo.proj gives BaseDirectory C:\ws\demo.
                return Path.GetDirectoryName(this.FullPath);
            }
        }

        /// <summary>
        /// The path is the project file, not a directory; only its directory is created. Children
        /// are cleared before Save, so the new file holds no items.
        /// </summary>
        public override void Create(string path)
        {
            path = Path.GetFullPath(path);
            string dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            this.FullPath = path;
            Name = Path.GetFileNameWithoutExtension(path);
            this.Children.Clear();
            Save();
        }

        public virtual void Save()
        {
            SaveProjectFile(FullPath);
            // Runs after the file is written, so if SaveProjectFile throws, the Modified flags
            // stay set.
            this.VisitSubtree(delegate(IWorkspaceItem item)
            {
                item.Modified = false;
            });
        }

        public virtual void Open(string path)
        {
            OpenProjectFile(path);
        }

        public override bool Rename(string newname)
        {
            if (newname == Name)
            {
                return true;
            }

            // Example: FullPath C:\ws\demo\demo.proj and newname app give newpath C:\ws\app; the
            // directory moves there, the file becomes app.proj, and FullPath becomes
            // C:\ws\app\app.proj.
            string olddir = System.IO.Path.GetDirectoryName(this.BaseDirectory);
            string oldprojdir = this.BaseDirectory;
            string oldfilename = Path.GetFileName(this.FullPath);
            string newpath = Path.Combine(olddir, newname);
            string newfilename = newname + Path.GetExtension(oldfilename);
            
            if (Directory.Exists(newpath))
            {
                throw new Exception("Directory already exists: " + newpath);
            }

            // Folder.Rename and base.Rename are not called; Name, Modified and OnRenamed are
            // handled here instead.
            Directory.Move(oldprojdir, newpath);
            File.Move(Path.Combine(newpath, oldfilename), Path.Combine(newpath, newfilename));
            this.FullPath = Path.Combine(newpath, newfilename);
            Name = newname;
            Modified = true;
            
            OnRenamed();
            return true;
        }

        //Events
        protected override void RemoveAssociatedData()
        {
            try
            {
                // Deletes the whole project directory, project file included; errors are
                // swallowed.
                Directory.Delete(BaseDirectory, true);
            }
            catch
            {

            }
        }


        protected void SaveProjectFile(string path)
        {
            XmlDocument doc = new XmlDocument();
            var elem = Serialize(doc);
            doc.AppendChild(elem);

            // Overwrites the file with the whole tree, rooted at the "Project" element from
            // CreateXmlNode.
            doc.Save(path);
        }

        protected override XmlElement CreateXmlNode(XmlDocument doc)
        {
            return doc.CreateElement("Project");
        }

        protected override void SaveState(XmlElement elem)
        {
            base.SaveState(elem);
            // The file does not store its own location; OpenProjectFile takes FullPath from the
            // path it loads. ColorTag is saved as Color.ToString, in #AARRGGBB form.
            elem.RemoveAttribute("Path");
            elem.SetAttribute("ColorTag", ColorTag.ToString());
        }

        protected override void RestoreState(XmlElement elem)
        {
            base.RestoreState(elem);
            
            string color = elem.GetAttribute("ColorTag");
            if (!string.IsNullOrEmpty(color))
            {
                // ColorConverter throws on a string it cannot parse, ending the restore.
                ColorTag = (Color)ColorConverter.ConvertFromString(color);
            }
        }

        protected void OpenProjectFile(string path)
        {
            var doc = new XmlDocument();
            // With no resolver, loading resolves no external resources.
            doc.XmlResolver = null;
            doc.Load(path);
            var elem = doc.DocumentElement;
            Deserialize(elem);
            // Set after Deserialize so these values override whatever was restored. Modified is
            // cleared last because adding restored children marks the project Modified.
            this.FullPath = path;
            this.Name = Path.GetFileNameWithoutExtension(path);
            this.Modified = false;
        }
    }
}
