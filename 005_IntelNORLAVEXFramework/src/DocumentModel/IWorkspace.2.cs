namespace Intel.NORLAVEX.Framework.DocumentModel
{
	/// <summary>
	/// Callback used to import the file or folder at Path beneath the given Parent item in the
	/// workspace.
	/// </summary>
	public delegate void WorkspaceItemImport(IWorkspaceItem Parent, string Path);

	/// <summary>
	/// Event handler for when a workspace is reset
	/// </summary>
	public delegate void WorkspaceResetHandler(IWorkspace workspace);
}
