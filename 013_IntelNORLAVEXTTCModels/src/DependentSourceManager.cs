using Intel.NORLAVEX.TTC.Interfaces;
using Intel.NORLAVEX.TTC.Models.Characterization;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;

namespace Intel.NORLAVEX.TTC.Models
{
    public class DependentSourceManager : IDependentSourceManager
    {
        /// <summary>
        /// Processes the dependent source value for a given power profile row.  Dependent source values
        /// must be processed only when they are added to a power profile.
        /// </summary>
        public void AddDependentSourcesToRow(IPowerProfileRow row, ITransientCharacterization characterization)
        {
            // Each dependent source becomes a new value on the row, built from the row's existing
            // source values.
            var dependentSources = characterization.GetDependentSources();
            dependentSources.Apply(dependentSource =>
            {
                // The sum is a nullable number, so a single null source value makes the whole sum
                // null.
                var sum = dependentSource.GetContributingSources().Sum(contributingSource =>
                {
                    var value = row.GetSourceValue(contributingSource.SourceName);
                    var coef = contributingSource.Coef;
                    return value * coef;
                });

                // we first compute the sum and then take the power
                if (dependentSource.SumPower > 0)
                {
                    sum = System.Math.Pow((double)sum, dependentSource.SumPower);
                }

                // A null sum throws InvalidOperationException here.
                row.AddSourceValue(dependentSource.Name, sum.Value);
            });
        }
    }
}
