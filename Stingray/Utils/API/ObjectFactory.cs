using System;
using System.Collections.Generic;

namespace Stingray.Utils.API
{
    /// <summary>
    /// Creates the program's objects. A product registered with AddItem replaces the plain
    /// constructed type, so a platform can hand out its own subclass or implementation.
    /// </summary>
    public static class ObjectFactory
    {
        static ObjectFactory()
        {
            // Defaults for the services the portable code asks for, so CreateAbstract works
            // before (or without) any platform setup; a later AddItem replaces them.
            AddItem<ITimer>(() => new StingrayTimer());
            AddItem<ISystemTimeProvider>(() => new SystemTimeProvider());
        }

        /// <summary>
        /// Registers the factory of T; a second registration for the same T replaces the first.
        /// </summary>
        public static void AddItem<T>(Func<T> factory)
        {
            lock (factories)
            {
                factories[typeof(T)] = () => factory();
            }
        }

        /// <summary>
        /// Returns the registered product of T, else a new T made by its parameterless
        /// constructor (which may be non-public).
        /// </summary>
        public static T Create<T>()
        {
            return (T)Create(typeof(T));
        }

        /// <summary>
        /// Returns the registered product of type, else a new instance made by its
        /// parameterless constructor (which may be non-public).
        /// </summary>
        public static object Create(Type type)
        {
            Func<object> factory = GetFactory(type);
            return factory != null ? factory() : Activator.CreateInstance(type, true);
        }

        /// <summary>
        /// Returns the registered product of T, which is usually an interface or abstract class
        /// that cannot be constructed.
        /// </summary>
        /// <exception cref="InvalidOperationException">No factory is registered for T.</exception>
        public static T CreateAbstract<T>()
        {
            Func<object> factory = GetFactory(typeof(T));
            if (factory == null)
            {
                throw new InvalidOperationException("ObjectFactory: no factory registered for " + typeof(T).FullName + "; call ObjectFactory.AddItem first.");
            }

            return (T)factory();
        }

        private static Func<object> GetFactory(Type type)
        {
            lock (factories)
            {
                Func<object> factory;
                factories.TryGetValue(type, out factory);
                return factory;
            }
        }

        private static readonly Dictionary<Type, Func<object>> factories = new Dictionary<Type, Func<object>>();
    }
}
