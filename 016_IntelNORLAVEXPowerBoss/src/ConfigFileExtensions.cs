/*
 * Returns the PowerBossData model cached on a config file, loading it through
 * PowerBossData.LoadModelInstance only when nothing is cached or a reload is requested.
 */
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.PowerBoss.XMLClass;

namespace Intel.NORLAVEX.PowerBoss
{
    public static class ConfigFileExtensions
    {
        public static PowerBossData GetCharacterization(this ConfigFile configFile, bool reload = false)
        {
            if (configFile == null)
            {
                return null;
            }

            if (reload || configFile.ModelInstance == null)
            {
                PowerBossData.LoadModelInstance(configFile);
            }

            // The as cast yields null if the cached ModelInstance is not a PowerBossData.
            return configFile.ModelInstance as PowerBossData;
        }
    }
}
