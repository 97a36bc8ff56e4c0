using System;

namespace Intel.NORLAVEX.TTC.Models.PowerEnvelope
{
    /// <summary>
    /// An exception occasionally thrown that indicates that the user has chosen to cancel the current execution
    /// </summary>
    public class UserCancelledException : Exception
    {
    }
}
