namespace Intel.NORLAVEX.Framework.DocumentModel
{
    /// <summary>
    /// Specifies the type of a file item, also provides parameters of the specific type of items
    /// </summary>
    public interface IFileItemTypeParameters : IItemTypeParameters
    {
        /// <summary>
        /// Tells whether a file path belongs to this item type.
        /// </summary>
        bool FileMatch(string FilePath);
    }
}
