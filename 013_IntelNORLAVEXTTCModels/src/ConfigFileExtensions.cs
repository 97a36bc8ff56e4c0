/*
 * Extension methods that load a typed model into a ConfigFile's ModelInstance, keep it there and
 * return it cast to the requested interface. Each getter returns null for a null file. It loads
 * only when reload is true or nothing is stored yet, then casts with as. A stored instance of a
 * different model type therefore comes back as null rather than being replaced. The thermal policy
 * getter picks its loader from the root element's Type attribute.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
using Intel.NORLAVEX.TTC.Models.Characterization;
using Intel.NORLAVEX.TTC.Models.PowerProfile;
using Intel.NORLAVEX.TTC.Models.ThermalManagement;
using Intel.NORLAVEX.TTC.Models.ThermalManagement.DPTF;

namespace Intel.NORLAVEX.TTC.Models
{
    public static class ConfigFileExtensions
    {
        public static ITransientCharacterization GetCharacterization(this ConfigFile configFile, bool reload = false)
        {
            if (configFile == null)
            {
                return null;
            }

            // The return value of LoadModelInstance is not assigned here. ModelInstance is read
            // back from the file after the call.
            if (reload || configFile.ModelInstance == null)
            {
                TransientCharacterization.LoadModelInstance(configFile);
            }

            return configFile.ModelInstance as ITransientCharacterization;
        }

        /// <summary>
        /// Returns the model type of the thermal policy loaded from the given ConfigFile
        /// </summary>
        /// <param name="configFile">The configFile to provide the thermal policy</param>
        /// <param name="reload">Whether to reload to ModelInstance object</param>
        public static IThermalManagementPolicy GetThermalManagementPolicy(this ConfigFile configFile, bool reload = false)
        {
            if (configFile == null)
            {
                return null;
            }
            else if (configFile.Name == "None")
            {
                return null;
            }

            if (reload || configFile.ModelInstance == null)
            {
                // The file is parsed here only to read the root's Type attribute, and the chosen
                // loader reads it again. A missing attribute counts as "Android".
                XElement tempRoot = XElement.Load(new StringReader(File.ReadAllText(configFile.Location)));
                XAttribute type = tempRoot.Attribute("Type");
                string thermalPolicyType = type == null ? "Android" : type.Value;

                if (thermalPolicyType == "Android")
                {
                    configFile.ModelInstance = ThermalManagementPolicy.LoadModelInstance(configFile);
                }
                else if (thermalPolicyType == "DPTF")
                {
                    configFile.ModelInstance = SerializationUtilities.XmlDeserialize<DPTFThermalPolicy>(File.ReadAllText(configFile.Location));
                }
                else
                {
                    // Any other Type value throws before ModelInstance is touched, so an instance
                    // stored earlier stays in place.
                    throw new Exception("Unknown thermal policy type");
                }
            }

            return configFile.ModelInstance as IThermalManagementPolicy;
        }

        public static IPowerProfile GetPowerProfile(this ConfigFile configFile, bool reload = false)
        {
            if (configFile == null)
            {
                return null;
            }

            if (reload || configFile.ModelInstance == null)
            {
                PowerProfileFactory.LoadModuleInstance(configFile);
            }

            return configFile.ModelInstance as IPowerProfile;
        }

        public static IPowerProfileDefinition GetPowerProfileDefinition(this ConfigFile configFile, bool reload = false)
        {
            if (configFile == null)
            {
                return null;
            }

            return null;
        }
    }
}
