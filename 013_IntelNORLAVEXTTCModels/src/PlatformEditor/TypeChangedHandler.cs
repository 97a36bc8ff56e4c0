/*
 * Delegate type for handlers receiving a sender and EditableSourceTypeChangedEventArgs.
 */
namespace Intel.NORLAVEX.TTC.Models.PlatformEditor
{
    public delegate void TypeChangedHandler(object sender, EditableSourceTypeChangedEventArgs args);
}
