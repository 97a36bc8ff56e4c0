namespace Intel.NORLAVEX.Framework.DocumentModel
{
    /// <summary>
    /// A parameter object an item type carries in ItemType.Parameters; users pick the kind they
    /// need by its interface.
    /// </summary>
    public interface IItemTypeParameters
    {
    }
}
