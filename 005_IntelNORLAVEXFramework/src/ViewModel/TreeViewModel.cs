/*
 * Wraps the workspace in a root TreeViewModelItem whose children are exposed for binding. The
 * selected tree item is mirrored into Workspace.ActiveItem. OpenItem passes the item's model
 * object to Editors, which must be assigned before it is called.
 */
namespace Intel.NORLAVEX.Framework.ViewModel
{
	using System.ComponentModel.Composition;
	using System.Security.Principal;
	
	using Intel.NORLAVEX.Framework.DocumentModel;
	using System.Collections.ObjectModel;
	
	public class TreeViewModel
	{
		//Internals (services, managers)
		TreeViewModelItem mRootItem;
		
		public IWorkspaceEditors Editors { get; set; }
		
		public IWorkspace Workspace { get; set; }
	
		//Public properties
		public ObservableCollection<TreeViewModelItem> Children { get { return mRootItem.Children; } }
		
		TreeViewModelItem _ActiveItem;
		
		public TreeViewModelItem ActiveItem 
		{
			get { return _ActiveItem; }
			set 
			{ 
				_ActiveItem = value; 
				
				// update workspace explorer active item
				// this item will be used by "export to file" command
				Workspace.ActiveItem = (_ActiveItem == null) ? null : _ActiveItem.ModelItem;
			}
		}

		public TreeViewModel(IWorkspace data_model)
		{
			Workspace = data_model;
			mRootItem = new TreeViewModelItem(data_model, null);
		}
		
		public void OpenItem(TreeViewModelItem item)
		{
			var model_item = item.ModelItem;
			
			if(model_item != null)
			{
				Editors.OpenEditor(model_item);
			}
		}
	}
}
