namespace Intel.NORLAVEX.TTC.CurveFitWizard.WizardControl
{
    /// <summary>
    /// The object a wizard fills in, step by step. The wizard calls Cancel when the user cancels
    /// and Finish when the user finishes.
    /// </summary>
    public interface IWizardBusinessObject
    {
        void Cancel();

        void Finish();
    }
}
