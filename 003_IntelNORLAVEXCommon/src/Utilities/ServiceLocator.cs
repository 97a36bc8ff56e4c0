namespace Intel.NORLAVEX.Common.Utilities
{
    using System;
    using Intel.NORLAVEX.Common.Resources;
    using Intel.NORLAVEX.Common.Interfaces;
    using System.Collections.Concurrent;

    /// <summary>
    /// Lightweight ServiceLocator implementation.
    /// </summary>
    public class ServiceLocator
    {
        /// <summary>
        /// HashMap that keeps track of requested services.
        /// </summary>
        private static readonly ConcurrentDictionary<string, object> ServiceMap = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// Gets a unique key found by combining the kind of service (interface) and the given name of the service.
        /// </summary>
        /// <typeparam name="TServiceContract">
        /// The type of service that one would like to retrieve, usually just an interface.
        /// Must be registered via this class before being available for retrieval.
        /// </typeparam>
        /// <param name="name">
        /// The name of the service.  There can be many services of a given type one would like to retrieve.
        /// The name is used to distinguish between registered services that are of the same type.
        /// </param>
        /// <returns>
        /// The named key used to keep track of services, which is a combination of interface type and service name.
        /// </returns>
        private static string GetNamedInterfaceKey<TServiceContract>(string name)
        {
            // Keys are "name:FullName" of the contract type. For example, "" and Ns.IFoo give
            // ":Ns.IFoo", and "Plot" gives "Plot:Ns.IFoo". One implementation can sit under
            // several names without clashing.
            return $"{name}:{typeof(TServiceContract).FullName}";
        }

        /// <summary>
        /// Indicates whether or not a non-named service exists of a specified type and name
        /// easily using a <see cref="bool"/> expression that evaluates to true or false.
        /// </summary>
        /// <typeparam name="TServiceContract">The type of the service to request.</typeparam>
        /// <returns>Returns true if the service requested is available; otherwise, returns false.</returns>
        public static bool Exists<TServiceContract>(string name)
        {
            // default implementation just uses default service model
            return ServiceMap.ContainsKey(GetNamedInterfaceKey<TServiceContract>(name));
        }

        /// <summary>
        /// Indicates whether or not a non-named service exists of the specified type easily using a 
        /// <see cref="bool"/> expression that evaluates to true or false.
        /// </summary>
        /// <typeparam name="TServiceContract">The type of the service to request.</typeparam>
        /// <returns>Returns true if the service requested is available; otherwise, returns false.</returns>
        public static bool Exists<TServiceContract>()
        {
            // default implementation just uses default service model
            return Exists<TServiceContract>(string.Empty);
        }

        /// <summary>
        /// Creates a service instance based on the explicitly named service object registered by
        /// <see cref="Register{TServiceContractType}(TServiceContractType)"/> or
        /// <see cref="RegisterForComponent{TServiceContractType}(TServiceContractType, string)"/>.
        /// </summary>
        /// <typeparam name="TServiceContract">The type of the service to create.</typeparam>
        /// <returns>Returns the instance of the newly created service.</returns>
        /// <exception cref="NotSupportedException"> Throws a not supported exception when a matching service is not registered.</exception>
        public static TServiceContract Create<TServiceContract>() where TServiceContract : class
        {
            // The empty name is the default slot filled by Register.
            return Create<TServiceContract>(string.Empty);
        }

        /// <summary>
        /// Creates a new service instance based on the named service object registered for
        /// a service by name.
        /// </summary>
        /// <typeparam name="TServiceContract">The type of the service to create.</typeparam>
        /// <param name="name">The name of the service to create.</param>
        /// <returns>Returns the instance of the newly created service.</returns>
        /// <exception cref="NotSupportedException"> Throws a not supported exception when a matching service is not registered.</exception>
        public static TServiceContract Create<TServiceContract>(string name) where TServiceContract : class
        {
            TServiceContract service;

            // See if the service was registered before allowing it to be created.
            if (!Exists<TServiceContract>(name))
            {
                // Thrown only when nothing is stored under this name and contract type.
                throw new NotSupportedException(ErrorResources.UnregisteredServiceMessageText);
            }

            // The registered instance is used only to find its runtime type. Its state is not
            // carried over, and Initialize is not called on the new object.
            service = Get<TServiceContract>(name);

            // Activator.CreateInstance(Type) needs a public parameterless constructor on the
            // registered type; otherwise it throws MissingMethodException.
            return (TServiceContract)Activator.CreateInstance(service.GetType());
        }

        /// <summary>
        /// Registers a named service that is meant to be tied to a component, which enables it to be cleared via the Clear(name) function.
        /// </summary>
        /// <typeparam name="TServiceContract">The contract type of the service to be registered (usually an interface).</typeparam>
        /// <param name="implementation">The instance that will be returned to requests for this service.</param>
        /// <param name="componentName">The name of the component the service is associated with.</param>
        public static void RegisterForComponent<TServiceContract>(TServiceContract implementation, string componentName)
            where TServiceContract : class
        {
            // Check if service has RegisteredService methods and if so, register them via the service locator as well.
            if (implementation is IRegisteredService)
            {
                ((IRegisteredService)implementation).Initialize(componentName);
            }

            // Indexer assignment replaces any earlier registration with the same key, so the last
            // one wins. Initialize runs first, so if it throws, nothing is stored.
            ServiceMap[GetNamedInterfaceKey<TServiceContract>(componentName)] = implementation;
        }

        /// <summary>
        /// Registers a named service.
        /// </summary>
        /// <typeparam name="TServiceContract">The contract type of the service to be registered (usually an interface).</typeparam>
        /// <param name="implementation">The instance that will be returned to requests for this service.</param>
        public static void Register<TServiceContract>(TServiceContract implementation)
            where TServiceContract : class
        {
            // Uses the empty name, so this shares the slot that Get<T>() and Create<T>() read.
            RegisterForComponent(implementation, string.Empty);
        }

        /// <summary>
        /// Gets the default instance of a service.
        /// </summary>
        /// <typeparam name="TServiceContract">The contract type of the service to be registered (usually an interface).</typeparam>
        /// <returns>Returns the instance of the named service that will be returned to requests for this service.</returns>
        public static TServiceContract Get<TServiceContract>()
            where TServiceContract : class
        {
            // Looks up the default slot, the one under the empty name.
            return Get<TServiceContract>(string.Empty);
        }

        /// <summary>
        /// Gets the named instance of a service.
        /// </summary>
        /// <typeparam name="TServiceContract">The contract type of the service to be registered (usually an interface).</typeparam>
        /// <param name="name">The name of the service to retrieve.</param>
        /// <returns>Returns the instance of the named service that will be returned to requests for this service.</returns>
        public static TServiceContract Get<TServiceContract>(string name)
            where TServiceContract : class
        {
            object result;

            // A missing service is not an error here. It is only logged at verbose level, and the
            // caller gets null.
            if (!ServiceMap.TryGetValue(GetNamedInterfaceKey<TServiceContract>(name), out result))
            {
                Logs.Verbose(String.Format(LogResources.UnableToResolveServiceText, typeof(TServiceContract).Name, name));
            }

            // Values are stored under a key built from TServiceContract, so the cast only yields
            // null when the lookup missed.
            return result as TServiceContract;
        }

        /// <summary>
        /// Clears the services in map.
        /// </summary>
        public static void Clear()
        {
            // clear all sevices
            ServiceMap.Clear();
        }
    }
}
