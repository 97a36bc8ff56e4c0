/*
 * Holds a power profile as an ordered list of rows, each with a time and source names, and checks
 * it against a transient characterization. Rows are appended with AddRow and read back by index,
 * while Sources, Times and MaxTime are rebuilt from the rows on each access. Validate compares
 * source names in two stages and throws a ValidationException whose inner exception lists the
 * offending names.
 */
namespace Intel.NORLAVEX.TTC.Models.PowerProfile
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Text;
    using Common.Extensions;
    using Interfaces.Characterization;
    using Interfaces.PowerProfile;

    public class PowerProfile : IPowerProfile
    {
        #region variables

        private readonly List<IPowerProfileRow> _profile = new List<IPowerProfileRow>();

        #endregion

        #region properties

        /// <summary>
        /// Only the first row's sources are read, so other rows are not checked here; an empty
        /// profile yields an empty list.
        /// </summary>
        public List<string> Sources => _profile.Count > 0 ? _profile.First().Sources : new List<string>();
        public List<double> Times => _profile.Select(item => item.Time).ToList();
        public int RowsCount => _profile.Count;
        /// <summary>
        /// On an empty profile Max throws InvalidOperationException.
        /// </summary>
        public double MaxTime => Times.Max();

        #endregion

        public void AddRow(IPowerProfileRow row)
        {
            _profile.Add(row);
        }

        public IPowerProfileRow GetRow(int timeIndex)
        {
            // An index outside 0 to RowsCount minus one throws ArgumentOutOfRangeException.
            return _profile[timeIndex];
        }

        public void Validate(ITransientCharacterization characterization, string characterizationName, string powerProfileName)
        {
            List<string> characterizationSources = characterization.ThermalSourceNames;
            List<string> powerProfileSources = Sources;

            // Membership tests only, so duplicate names and order are ignored.
            List<string> missingSources = characterizationSources.Where(source => !powerProfileSources.Contains(source)).ToList();
            List<string> extraSources = powerProfileSources.Where(source => !characterizationSources.Contains(source)).ToList();

            if (missingSources.Count == 0 && extraSources.Count == 0)
            {
                // Reached only when both name lists match: every contributing source of each
                // dependent source must also be in the profile. For example, if a dependent source
                // is built from A and B and the profile has A alone, B is reported missing.
                List<string> dependentCharacterizationSources = characterization.GetDependentSources().SelectMany(source => source.GetContributingSources().Select(item => item.SourceName)).ToList();
                missingSources = dependentCharacterizationSources.Where(source => !powerProfileSources.Contains(source)).ToList();

                if (missingSources.Count == 0)
                {
                    return;
                }

                string message = $"Selected Power Profile '{powerProfileName}' is missing sources required by dependent sources in the selected characterization '{characterizationName}'";
                StringBuilder details = new StringBuilder();

                details.AppendFormat("Missing Sources: {0}", missingSources.ToDelimited(", "));
                details.AppendLine();

                throw new ValidationException(message, new System.Exception(details.ToString()));
            }
            else
            {
                string message = $"Selected Power Profile '{powerProfileName}' sources do not match those in the selected characterization '{characterizationName}'";
                StringBuilder details = new StringBuilder();

                // At least one of the two lists is non-empty here, so one or both lines are
                // written.
                if (missingSources.Count > 0)
                {
                    details.AppendFormat("Missing Sources: {0}", missingSources.ToDelimited(", "));
                    details.AppendLine();
                }

                if (extraSources.Count > 0)
                {
                    details.AppendFormat("Extra Sources: {0}", extraSources.ToDelimited(", "));
                    details.AppendLine();
                }

                throw new ValidationException(message, new System.Exception(details.ToString()));
            }
        }
    }
}
