// Stand-in for MvvmCross's IoC container: singletons, lazy singletons, constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross
{
    public static class Mvx
    {
        public static MvxIoCProvider IoCProvider { get; private set; } = new MvxIoCProvider();

        /// <summary>
        /// A new, empty container, as a fresh app start has.
        /// </summary>
        public static void Reset() => IoCProvider = new MvxIoCProvider();
    }

    public class MvxIoCProvider
    {
        private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();

        public void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
            => _resolvers[typeof(TInterface)] = () => instance;

        public void RegisterSingleton<TInterface>(Func<TInterface> factory) where TInterface : class
        {
            var lazy = new Lazy<TInterface>(factory);
            _resolvers[typeof(TInterface)] = () => lazy.Value;
        }

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => RegisterSingleton<TInterface>(() => IoCConstruct<TType>());

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public bool CanResolve(Type type) => _resolvers.ContainsKey(type);

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (_resolvers.TryGetValue(type, out var resolver))
                return resolver();
            // An unregistered type throws InvalidOperationException here, while MvvmCross throws
            // its own MvxIoCResolveException.
            throw new InvalidOperationException("Nothing registered for " + type.FullName);
        }

        public T GetSingleton<T>() where T : class => Resolve<T>();

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        /// <summary>
        /// Calls the constructor with the most parameters, resolving each one from the container.
        /// </summary>
        public object IoCConstruct(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return constructor.Invoke(arguments);
        }
    }
}
