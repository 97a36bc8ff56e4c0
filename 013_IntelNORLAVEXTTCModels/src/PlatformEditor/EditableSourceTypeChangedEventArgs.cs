/*
 * Declares an EventArgs subclass with no members, so the event carries no data beyond its own
 * occurrence.
 */
using System;

namespace Intel.NORLAVEX.TTC.Models.PlatformEditor
{
    public class EditableSourceTypeChangedEventArgs : EventArgs
    {
    }
}
