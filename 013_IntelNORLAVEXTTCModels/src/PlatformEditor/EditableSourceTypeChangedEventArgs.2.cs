namespace Intel.NORLAVEX.TTC.Models.PlatformEditor
{
    public delegate void TypeChangedHandler(object sender, EditableSourceTypeChangedEventArgs args);

    /// <summary>
    /// Portrait is the first member and therefore the default value.
    /// </summary>
    public enum MapOrientation
    {
        Portrait,
        Landscape
    }
}
