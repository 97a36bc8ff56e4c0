/*
 * Creates concrete model objects from a requested interface type, using an interface-to-class map
 * built in the constructor. The factory is exported to MEF as IObjectFactory, and CreateObject
 * returns a new instance on every call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Intel.NORLAVEX.TTC.Interfaces;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
using Intel.NORLAVEX.TTC.Models.ThermalManagement;
using Intel.NORLAVEX.TTC.Models.PowerProfile;

namespace Intel.NORLAVEX.TTC.Models
{
    [Export(typeof(IObjectFactory))]

    public class ObjectFactory : IObjectFactory
    {
        /// <summary>
        /// Keys are interfaces and values are their implementing classes; the map is not changed
        /// after construction.
        /// </summary>
        private Dictionary<Type, Type> _Types;

        public ObjectFactory()
        {
            _Types = new Dictionary<Type, Type>() 
            {
                { typeof (IPowerProfile),            typeof (PowerProfile.PowerProfile) },
                { typeof (IPowerProfileRow),         typeof (PowerProfileRow) },
                { typeof (IPowerProfileDefinition),  typeof (PowerProfileDefinition) },
                { typeof (IPowerProfileSegment),     typeof (PowerProfileSegment) },
                { typeof (IThermalPolicyManager),    typeof (ThermalPolicyManagerProxy) }
            };
        }

        public object CreateObject(Type type)
        {
            Type require_type;
            // Any type not in the map, including the concrete classes themselves, raises a general
            // Exception that names the type; a null type makes TryGetValue throw
            // ArgumentNullException.
            if (!_Types.TryGetValue(type, out require_type))
            {
                throw new Exception("Unknown interface specified: " + type.ToString());
            }

            // Requires a public parameterless constructor on the mapped class.
            return Activator.CreateInstance(require_type);
        }
    }
}
