// Replaces Prism.Core's container abstraction (Prism.Ioc): IContainerRegistry, IContainerProvider, IContainerExtension, ContainerLocator.
using System;

namespace Prism.Ioc
{
    /// <summary>
    /// Registration side of the container. Plain Register gives a new instance per resolve,
    /// RegisterSingleton one shared instance.
    /// </summary>
    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);

        IContainerRegistry Register(Type from, Type to);

        IContainerRegistry RegisterSingleton(Type from, Type to);

        IContainerRegistry RegisterSingleton(Type from, Type to, string name);

        /// <summary>
        /// One shared instance of type, resolved under every one of serviceTypes.
        /// </summary>
        IContainerRegistry RegisterManySingleton(Type type, params Type[] serviceTypes);
    }

    /// <summary>
    /// Resolution side of the container. A parameter (type, instance) is used for the constructor
    /// argument of that type in place of a resolved one.
    /// </summary>
    public interface IContainerProvider
    {
        object Resolve(Type type, params (Type Type, object Instance)[] parameters);

        object Resolve(Type type, string name);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
    }

    public interface IContainerExtension<out TContainer> : IContainerExtension
    {
        TContainer Instance { get; }
    }

    public static class ContainerRegistryExtensions
    {
        public static IContainerRegistry RegisterInstance<TInterface>(this IContainerRegistry registry, TInterface instance) =>
            registry.RegisterInstance(typeof(TInterface), instance);

        public static IContainerRegistry Register<T>(this IContainerRegistry registry) =>
            registry.Register(typeof(T), typeof(T));

        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom =>
            registry.Register(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry) =>
            registry.RegisterSingleton(typeof(T), typeof(T));

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom =>
            registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry, string name) where TTo : TFrom =>
            registry.RegisterSingleton(typeof(TFrom), typeof(TTo), name);
    }

    public static class ContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider, params (Type Type, object Instance)[] parameters) =>
            (T)provider.Resolve(typeof(T), parameters);

        public static T Resolve<T>(this IContainerProvider provider, string name) =>
            (T)provider.Resolve(typeof(T), name);
    }

    /// <summary>
    /// Static access to the application's container for code that is not built by it (XAML
    /// markup, behaviors). The factory runs on the first access to Container.
    /// </summary>
    public static class ContainerLocator
    {
        private static Lazy<IContainerExtension> _current;

        public static IContainerExtension Current => _current?.Value;

        public static IContainerProvider Container => Current;

        public static void SetContainerExtension(Func<IContainerExtension> factory) =>
            _current = new Lazy<IContainerExtension>(factory);
    }
}
