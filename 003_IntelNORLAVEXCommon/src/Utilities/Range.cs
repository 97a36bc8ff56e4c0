/*
 * Mutable generic pair of public Min and Max fields; nothing enforces that Min does not exceed
 * Max.
 */
namespace Intel.NORLAVEX.Common.Utilities
{
    public struct Range<T>
    {
        public T Min;
        public T Max;
    }

}
