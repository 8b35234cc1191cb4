// Replaces Prism.DryIoc: DryIocContainerExtension (Prism's IContainerRegistry/IContainerProvider over a DryIoc IContainer) and GetContainer().
using System;
using System.Linq;
using DryIoc;
using Prism.Ioc;

namespace Prism.DryIoc
{
    /// <summary>
    /// Every registration and resolution goes to the wrapped container. The extension registers
    /// itself there, so types built by the container can take IContainerProvider or
    /// IContainerExtension in their constructors.
    /// </summary>
    public class DryIocContainerExtension : IContainerExtension<IContainer>
    {
        public DryIocContainerExtension(IContainer container)
        {
            Instance = container;
            Instance.RegisterInstance(typeof(IContainerExtension), this, IfAlreadyRegistered.Replace, null);
            Instance.RegisterInstance(typeof(IContainerProvider), this, IfAlreadyRegistered.Replace, null);
        }

        public IContainer Instance { get; }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            Instance.RegisterInstance(type, instance, IfAlreadyRegistered.Replace, null);
            return this;
        }

        public IContainerRegistry Register(Type from, Type to)
        {
            Instance.Register(from, to, Reuse.Transient, null, null, null, null);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            Instance.Register(from, to, Reuse.Singleton, null, null, null, null);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to, string name)
        {
            Instance.Register(from, to, Reuse.Singleton, null, null, null, name);
            return this;
        }

        public IContainerRegistry RegisterManySingleton(Type type, params Type[] serviceTypes)
        {
            Instance.RegisterMany(serviceTypes, type, Reuse.Singleton, null, null);
            return this;
        }

        /// <summary>
        /// The parameter instances go to the constructor arguments of their types.
        /// </summary>
        public object Resolve(Type type, params (Type Type, object Instance)[] parameters) =>
            Instance.Resolve(type, null, IfUnresolved.Throw, null,
                parameters.Length == 0 ? null : parameters.Select(p => p.Instance).ToArray());

        public object Resolve(Type type, string name) =>
            Instance.Resolve(type, name, IfUnresolved.Throw, null, null);
    }

    public static class PrismIocExtensions
    {
        /// <summary>
        /// The DryIoc container under a registry made by DryIocContainerExtension.
        /// </summary>
        public static IContainer GetContainer(this IContainerRegistry containerRegistry) =>
            ((IContainerExtension<IContainer>)containerRegistry).Instance;
    }
}
