/*
 * Enumeration with two members, Continue and Break, valued 0 and 1.
 */
namespace Intel.NORLAVEX.Common.Extensions
{
    public enum ApplyAction
    {
        Continue, Break
    }
}
