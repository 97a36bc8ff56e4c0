namespace Intel.NORLAVEX.TTC.ViewModels
{
    using System.Linq;

    using Intel.NORLAVEX.TTC.Enums;
    using Intel.NORLAVEX.TTC.Interfaces.Characterization;
    using Intel.NORLAVEX.TTC.Models.PowerProfile;

    /// <summary>
    /// Fills a segment's sources from the use case chosen for it.
    /// </summary>
    internal static class PowerProfileSegmentExtensions
    {
        /// <summary>
        /// A value, or the lower end of a range, is taken as is; options offer their list with the
        /// first chosen; duty-cycle sources start at 0 high and low; sources the use case does not
        /// name are disabled at 0.
        /// </summary>
        public static void ApplyUseCase(this PowerProfileSegment segment, IPowerProfileUseCase useCase)
        {
            segment.UpdateUseCase(useCase);
            if (segment.PowerProfileSources == null)
                return;

            foreach (var source in segment.PowerProfileSources)
            {
                var ucs = useCase == null ? null : useCase.GetUseCaseSources().FirstOrDefault(x => x.Name == source.Name);
                source.EditMode = ucs == null ? PowerProfileSourceEditMode.Disabled : ucs.GetEditMode(true);
                source.LowerLimit = ucs == null ? null : ucs.LowerLimit;
                source.UpperLimit = ucs == null ? null : ucs.UpperLimit;
                if (source.EditMode == PowerProfileSourceEditMode.UserOptions)
                {
                    source.UserOptions = ucs.GetOptions();
                    source.SelectedUserOption = source.UserOptions.FirstOrDefault();
                }
                else if (source.EditMode == PowerProfileSourceEditMode.DutyCycle)
                {
                    source.SelectedHighValue = 0;
                    source.SelectedLowValue = 0;
                }
                else
                {
                    source.SelectedValue = ucs == null ? 0 : ucs.Value ?? ucs.LowerLimit ?? 0;
                }
            }
        }
    }
}
