namespace Intel.NORLAVEX.Framework.DocumentModel
{
    /// <summary>
    /// A workspace item that stands for one file on disk.
    /// </summary>
    public interface IWorkspaceFile : IWorkspaceItem
    {
    }
}
