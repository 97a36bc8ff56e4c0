namespace Intel.NORLAVEX.PowerBoss.Model
{
    /// <summary>
    /// Mathematical assignment interface to hold condition
    /// </summary>
    public interface IMathAssignement
    {
        /// <summary>
        /// Gets or sets the condition model.
        /// </summary>
        /// <value>
        /// The condition model.
        /// </value>
        GenerateConditionModel ConditionModel { get; set; }
    }
}
