/*
 * Holds the transient characterization a curve-fit wizard works on, stored by the constructor in a
 * public field. Refresh and DoLoad are empty, so the view model loads nothing itself and raises no
 * notifications; callers read or replace Characterization directly.
 */
using Intel.NORLAVEX.Common.ViewModels;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.TTC.Interfaces;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.Common.Extensions;

namespace Intel.NORLAVEX.TTC.ViewModels
{
    public class CurveFitWizardViewModel : ViewModelBase
    {
        #region Constructor
        public CurveFitWizardViewModel(Intel.NORLAVEX.TTC.Models.Characterization.TransientCharacterization characterization)
        {
            this.Characterization = characterization;
        }
        #endregion

        public Intel.NORLAVEX.TTC.Models.Characterization.TransientCharacterization Characterization;

        

        #region Public Functions

        public override void Refresh()
        {

        }

        #endregion

        #region Protected Functions

        protected override void DoLoad()
        {
            
        }
        #endregion
    }
}
