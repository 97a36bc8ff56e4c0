/*
 * Gathers the folder's child names, with null names as empty strings, and passes them to
 * StringUtils.PickNewName with the prefix and a (prefix + " #", "") pair.
 */
namespace Intel.NORLAVEX.Framework.DocumentModel
{
	using System;
	using System.ComponentModel.Composition;
	using System.Linq;
	
	using Intel.NORLAVEX.Common.Utilities;
	
	public static class IFolderExtensions
	{
		public static string PickNewName(this IFolder folder, string prefix)
		{		
			return StringUtils.PickNewName(
						folder.Children.Select(x => x.Name == null ? "" : x.Name),
						prefix,
						new Tuple<string, string>(prefix + " #", "")
			);
		}
	}
}
