using System;
using System.Collections.Generic;

namespace Stingray.Utils.API
{
    /// <summary>
    /// Holds the program's single instances of services, each under the type it is asked for by.
    /// </summary>
    public static class ServiceLocator
    {
        /// <summary>
        /// Returns the service set under T, or null (the default of T) when none is set.
        /// </summary>
        public static T GetService<T>()
        {
            lock (services)
            {
                object service;
                return services.TryGetValue(typeof(T), out service) ? (T)service : default(T);
            }
        }

        /// <summary>
        /// Sets the service under the given type, replacing any earlier one.
        /// </summary>
        public static void SetService(Type serviceType, object service)
        {
            lock (services)
            {
                services[serviceType] = service;
            }
        }

        private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
    }
}
