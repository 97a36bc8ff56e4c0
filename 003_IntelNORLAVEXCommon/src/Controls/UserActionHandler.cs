/*
 * Parameterless, void-returning delegate type for handlers of a user action.
 */
namespace Intel.NORLAVEX.Common.Controls
{
    public delegate void UserActionHandler();
}
