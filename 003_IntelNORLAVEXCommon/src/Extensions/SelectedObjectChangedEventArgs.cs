/*
 * Event data that carries the name of a changed property and a settable NewObject holding the new
 * selection.
 */
using System;
using System.ComponentModel;

namespace Intel.NORLAVEX.Common.Extensions
{
    public class SelectedObjectChangedEventArgs : PropertyChangedEventArgs
    {
        public SelectedObjectChangedEventArgs(String prop)
            :
            base(prop){ }
        public object NewObject { get; set; }
    }
}
