using System;

namespace Intel.NORLAVEX.Common.Models
{
    /// <summary>
    /// Marks a property whose changes do not set ObservableObject.HasChanges.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreChangesAttribute : Attribute
    {
    }
}
