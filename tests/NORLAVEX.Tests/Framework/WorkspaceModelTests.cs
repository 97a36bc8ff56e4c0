/*
 * Exercises the workspace document model without loading projects. A folder tree holding a test
 * file type is serialized to XML and rebuilt through the item type registry. A second registration
 * of an id returns the first instance, and an unregistered type in saved XML stops deserialization
 * with an exception that names it. A workspace created on disk raises WorkspaceReset once and
 * writes a Projects element, and a ProjectStub saved into it keeps its own type and a path
 * relative to the workspace folder. The registry and factory are static, so NoteFile's
 * registration holds for every test in the process.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Intel.NORLAVEX.Framework.DocumentModel;
using Xunit;

namespace NORLAVEX.Tests.Framework
{
    /// <summary>
    /// Projects carry a WPF colour, so under Mono the tree is exercised through folders, files and
    /// the workspace itself.
    /// </summary>
    public class WorkspaceModelTests : IDisposable
    {
        /// <summary>A file item type registered with its factory, as the modules register theirs.</summary>
        public class NoteFile : WorkspaceFile
        {
            /// <summary>
            /// The field initializer runs before the static constructor, so ITEM_TYPE is set when
            /// it is passed to the factory.
            /// </summary>
            public static readonly ItemType ITEM_TYPE = ItemType.Register("document/test-note", ".note", "");

            static NoteFile()
            {
                // An explicit static constructor runs on first access to NoteFile, including a
                // read of ITEM_TYPE, so the factory is registered before CreateItem is called in
                // either test.
                IWorkspaceItemFactory.Register(ITEM_TYPE, typeof(NoteFile));
            }

            public NoteFile() : base(ITEM_TYPE)
            {
            }
        }

        /// <summary>
        /// A separate temporary folder per test instance, removed in Dispose.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public WorkspaceModelTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void FolderTreeIsSavedAndRebuiltThroughTheItemTypeRegistry()
        {
            var root = new Folder();
            // Roots the tree at the temporary folder; the Sub folder and the note's path are built
            // from it.
            root.Create(_dir);
            var sub = Folder.Create(root, "Sub");
            var note = new NoteFile { Name = "a", FullPath = Path.Combine(sub.BaseDirectory, "a.note") };
            sub.AddChild(note);
            // A type with no factory could not be rebuilt, so it is left out of the saved tree.
            sub.AddChild(new WorkspaceFile(PredefinedTypes.TXT_FILE) { Name = "t", FullPath = Path.Combine(sub.BaseDirectory, "t.txt") });

            var elem = root.Serialize(new XmlDocument());
            // The item's path is stored relative to the folder that holds it, so only the file
            // name appears.
            Assert.Equal("a.note", ((XmlElement)elem.SelectSingleNode("Items/Folder/Items/Item")).GetAttribute("Path"));

            var restored = new Folder();
            // The new root is given only the element, so the paths checked below come from the
            // saved XML.
            restored.Deserialize(elem);

            var restoredSub = Assert.IsType<Folder>(restored.Children.Single());
            Assert.Equal(sub.FullPath, restoredSub.FullPath);
            // Single() also shows that the text file, which has no factory, did not come back.
            var restoredNote = Assert.IsType<NoteFile>(restoredSub.Children.Single());
            Assert.Equal(note.FullPath, restoredNote.FullPath);
            // Children are rebuilt with their parent link set to the restored folder.
            Assert.Same(restoredSub, restoredNote.Parent);
            // Rebuilding from XML does not leave the tree marked as modified.
            Assert.False(restored.Modified);
        }

        [Fact]
        public void ItemTypesRegisterOnceAndUnknownTypesStopTheLoad()
        {
            // A second Register with a known id returns the instance registered first, whatever
            // extension and icon it is given.
            Assert.Same(NoteFile.ITEM_TYPE, ItemType.Register("document/test-note", ".other", "other.png"));
            Assert.Same(NoteFile.ITEM_TYPE, ItemType.Get("document/test-note"));
            Assert.IsType<NoteFile>(IWorkspaceItemFactory.CreateItem(NoteFile.ITEM_TYPE));
            // No factory is registered for plain text files, so CreateItem returns null for them.
            Assert.Null(IWorkspaceItemFactory.CreateItem(PredefinedTypes.TXT_FILE));

            var doc = new XmlDocument();
            doc.LoadXml("<Folder Name='F'><Items><Item Name='x' Type='document/never-registered' /></Items></Folder>");

            // Assert.Throws needs the exact type, so the load throws a plain Exception whose
            // message includes the unknown id.
            var ex = Assert.Throws<Exception>(() => new Folder().Deserialize(doc.DocumentElement));
            Assert.Contains("document/never-registered", ex.Message);
        }

        [Fact]
        public void WorkspaceFileIsCreatedAndWritten()
        {
            // Opening builds a Project, which Mono cannot load; creating and saving need none.
            var path = Path.Combine(_dir, "W", "W.tdsws");
            var workspace = new Workspace();
            int resets = 0;
            workspace.WorkspaceReset += w => resets++;

            // Creating writes the file at once, making the W folder, and raises WorkspaceReset a
            // single time.
            workspace.Create(path);

            Assert.Equal(1, resets);
            Assert.Equal(Path.Combine(_dir, "W"), workspace.BaseDirectory);
            var created = new XmlDocument();
            created.Load(path);
            Assert.NotNull(created.SelectSingleNode("/Workspace/Projects"));

            // A project that failed to load stays in the file under its own type and path.
            var projectFile = Path.Combine(_dir, "W", "P", "P.tdsproj");
            // The stub stands for a project that failed to load and carries its original type and
            // path.
            workspace.Children.Add(new ProjectStub { Name = "P", OriginalType = PredefinedTypes.PROJECT, OriginalPath = projectFile });
            workspace.Save();

            var doc = new XmlDocument();
            doc.Load(path);
            var entry = (XmlElement)doc.SelectSingleNode("/Workspace/Projects/Project");
            Assert.Equal("P", entry.GetAttribute("Name"));
            // The project path is written relative to the workspace folder.
            Assert.Equal(Path.Combine("P", "P.tdsproj"), entry.GetAttribute("Path"));
            // "project/generic" is the id saved for PredefinedTypes.PROJECT.
            Assert.Equal("project/generic", entry.GetAttribute("Type"));
            // Saving clears the modified flag.
            Assert.False(workspace.Modified);
        }
    }
}
