/*
 * Wraps one characterization config file for display: the constructor keeps the file and the
 * characterization read from it by ConfigFileExtensions.GetCharacterization, with false as the
 * second argument. Refresh and DoLoad are empty, so both fields keep what the constructor set
 * until a caller replaces them.
 */
using Intel.NORLAVEX.Common.ViewModels;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.TTC.Models;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;


namespace Intel.NORLAVEX.TTC.ViewModels
{
    public class CharacterizationInfoViewModel : ViewModelBase
    {
        #region Constructor
        public CharacterizationInfoViewModel(ConfigFile characterizationFile)
        {
            this.CharacterizationFile = characterizationFile;
            this.Characterization = ConfigFileExtensions.GetCharacterization(characterizationFile, false);
        }
        #endregion



        #region Public Properties

        /// <summary>
        /// These are public fields, not properties, so assigning them raises no change
        /// notification.
        /// </summary>
        public Intel.NORLAVEX.Common.Models.ConfigFile CharacterizationFile;
        public ITransientCharacterization Characterization;

        #endregion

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
