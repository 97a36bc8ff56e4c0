/*
 * Introduction step of the curve-fit wizard; it has only a display name, and IsValid always
 * returns true, so this step never blocks moving on.
 */
using Intel.NORLAVEX.TTC.CurveFitWizard.WizardControl.Models;

namespace Intel.NORLAVEX.TTC.CurveFitWizard.CurveFitModel
{
    /// <summary>
    /// The introduction step view model
    /// </summary>
    public class IntroStepViewModel : WizardStepViewModelBase<CurveFitConfiguration>
    {
        public IntroStepViewModel(CurveFitConfiguration c)
            : base(c)
        {
        }

        public override string DisplayName
        {
            get { return "Introduction"; }
        }

        public override bool IsValid()
        {
            return true;
        }
    }
}
