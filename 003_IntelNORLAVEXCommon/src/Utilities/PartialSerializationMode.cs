/*
 * Two-member enumeration, INCLUDE (0) and EXCLUDE (1), for partial serialization modes.
 */
namespace Intel.NORLAVEX.Common.Utilities
{
    public enum PartialSerializationMode
    {
        INCLUDE,
        EXCLUDE
    }
}
