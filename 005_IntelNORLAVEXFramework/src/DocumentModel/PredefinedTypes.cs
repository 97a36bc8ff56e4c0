/*
 * Shared ItemType instances for the document model, each registered with ItemType once when this
 * class is first used.
 */
using Intel.NORLAVEX.Common.Utilities;

namespace Intel.NORLAVEX.Framework.DocumentModel
{
    public static class PredefinedTypes
    {
        public static readonly ItemType GENERAL = ItemType.Register("document/generic", "", "Common;component/Images/16x16/dataitem.png");

        public static readonly ItemType FOLDER_BASE = ItemType.Register("folder/virtual", "", "/Common;component/Images/16x16/folder.png");
        public static readonly ItemType FOLDER = ItemType.Register("folder/generic", "", "/Common;component/Images/16x16/folder.png");
        public static readonly ItemType PROJECT = ItemType.Register("project/generic", "", "/Common;component/Images/16x16/folder.png");
        public static readonly ItemType WORKSPACE = ItemType.Register("folder/workspace", "", "");
        public static readonly ItemType PROJECT_STUB = ItemType.Register("document/project-stub", "", "/Common;component/Images/16x16/dialog-warning.png");

        public static readonly ItemType TXT_FILE = ItemType.Register("document/text", ".txt", "/Common;component/Images/16x16/dataitem.png");

        /// <summary>
        /// Static field initializers run before this body, so the types are non-null here. Only
        /// FOLDER_BASE, FOLDER and PROJECT get factory classes in this class; the other four are
        /// not mapped here, so FolderBase skips saving children of those types unless they are
        /// registered elsewhere.
        /// </summary>
        static PredefinedTypes()
        {
            IWorkspaceItemFactory.Register(PredefinedTypes.FOLDER_BASE, typeof(FolderBase));
            IWorkspaceItemFactory.Register(PredefinedTypes.FOLDER, typeof(Folder));
            IWorkspaceItemFactory.Register(PredefinedTypes.PROJECT, typeof(Project));
        }
    }
}
