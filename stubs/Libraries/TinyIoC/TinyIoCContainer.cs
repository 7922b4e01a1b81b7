// Stands in for TinyIoC: a container of shared instances.
using System;
using System.Collections.Generic;

namespace TinyIoC
{
    public sealed class TinyIoCContainer
    {
        readonly object gate = new object();
        readonly Dictionary<Type, Lazy<object>> registrations = new Dictionary<Type, Lazy<object>>();

        public static TinyIoCContainer Current { get; } = new TinyIoCContainer();

        /// <summary>
        /// One shared instance, made through the public parameterless constructor on the first
        /// Resolve. Registering the same type again replaces the registration.
        /// </summary>
        public void Register<RegisterType, RegisterImplementation>()
            where RegisterType : class
            where RegisterImplementation : class, RegisterType
        {
            var lazy = new Lazy<object>(() =>
            {
                // Only a public parameterless constructor is used, while TinyIoC picks the
                // constructor with the most parameters it can resolve and injects them.
                var ctor = typeof(RegisterImplementation).GetConstructor(Type.EmptyTypes);
                if (ctor == null)
                    throw new InvalidOperationException("Unable to resolve type: " + typeof(RegisterImplementation).FullName + " has no public parameterless constructor");
                try
                {
                    return ctor.Invoke(null);
                }
                catch (System.Reflection.TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    throw;
                }
            });
            lock (gate)
                registrations[typeof(RegisterType)] = lazy;
        }

        public void Register<RegisterType>(RegisterType instance) where RegisterType : class
        {
            var lazy = new Lazy<object>(() => instance);
            lock (gate)
                registrations[typeof(RegisterType)] = lazy;
        }

        public ResolveType Resolve<ResolveType>() where ResolveType : class
        {
            Lazy<object> lazy;
            lock (gate)
            {
                // An unregistered type throws here, while TinyIoC builds unregistered concrete
                // classes on its own.
                if (!registrations.TryGetValue(typeof(ResolveType), out lazy))
                    throw new InvalidOperationException("Unable to resolve type: " + typeof(ResolveType).FullName);
            }
            return (ResolveType)lazy.Value;
        }
    }
}
