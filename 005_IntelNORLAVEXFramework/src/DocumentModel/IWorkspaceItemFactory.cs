/*
 * Registry from ItemType to a concrete class, used to create items by reflection; FolderBase
 * checks it before saving a child and uses it to rebuild children on restore.
 */
using System;
using System.Collections.Generic;
using Intel.NORLAVEX.Common.Utilities;

namespace Intel.NORLAVEX.Framework.DocumentModel
{
    public static class IWorkspaceItemFactory
    {
        public static void Register(ItemType type, Type classtype)
        {
            // Registering a type again replaces the earlier class.
            _registry[type] = classtype;
        }

        public static IWorkspaceItem CreateItem(ItemType type)
        {
            Type ret = null;
            _registry.TryGetValue(type, out ret);
            if (ret == null)
            {
                return null;
            }

            // Activator needs a public parameterless constructor; a class that is not an
            // IWorkspaceItem gives null.
            return Activator.CreateInstance(ret) as IWorkspaceItem;
        }
        
        public static bool Exists(ItemType itemType)
        {
            return _registry.ContainsKey(itemType);
        }

        private static Dictionary<ItemType, Type> _registry = new Dictionary<ItemType, Type>();
    }
}
