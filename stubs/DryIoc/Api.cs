// Replaces the DryIoc library's public surface that the parts call: container interfaces, rules, reuse, setup, Made/Arg, errors and the Register*/Resolve* extensions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace DryIoc
{
    public interface IResolver
    {
        /// <summary>Resolves the service (by key, or through requiredServiceType); args go to the constructor of the service made.</summary>
        object Resolve(Type serviceType, object serviceKey, IfUnresolved ifUnresolved, Type requiredServiceType, object[] args);

        /// <summary>Every registered service of the type, then every other registered implementation assignable to it.</summary>
        IEnumerable<object> ResolveMany(Type serviceType);
    }

    public interface IResolverContext : IResolver, IDisposable
    {
        bool IsDisposed { get; }
    }

    /// <summary>Marks a registration source; the registration members sit on <see cref="IContainer"/>.</summary>
    public interface IRegistrator
    {
    }

    public interface IContainer : IRegistrator, IResolverContext
    {
        void Register(Type serviceType, Type implementationType, IReuse reuse, Made made, Setup setup, IfAlreadyRegistered? ifAlreadyRegistered, object serviceKey);

        /// <summary>One implementation (one object when singleton) under several service types.</summary>
        void RegisterMany(Type[] serviceTypes, Type implementationType, IReuse reuse, IfAlreadyRegistered? ifAlreadyRegistered, object serviceKey);

        void RegisterDelegate(Type serviceType, Func<IResolverContext, object> factoryDelegate, IReuse reuse, IfAlreadyRegistered? ifAlreadyRegistered, object serviceKey);

        /// <summary>The instance stays the caller's: the container hands it out but does not dispose it.</summary>
        void RegisterInstance(Type serviceType, object instance, IfAlreadyRegistered? ifAlreadyRegistered, object serviceKey);

        /// <summary>With a null key: whether a default (not keyed) registration exists.</summary>
        bool IsRegistered(Type serviceType, object serviceKey);

        IEnumerable<ServiceRegistrationInfo> GetServiceRegistrations();
    }

    public enum IfUnresolved
    {
        Throw,
        ReturnDefault
    }

    public enum IfAlreadyRegistered
    {
        AppendNotKeyed,
        Throw,
        Keep,
        Replace
    }

    public interface IReuse
    {
    }

    public static class Reuse
    {
        /// <summary>A new object at each resolve.</summary>
        public static readonly IReuse Transient = new ReuseKind(nameof(Transient));

        /// <summary>One object for the container's life, disposed with the container.</summary>
        public static readonly IReuse Singleton = new ReuseKind(nameof(Singleton));

        private sealed class ReuseKind : IReuse
        {
            private readonly string _name;

            public ReuseKind(string name) => _name = name;

            public override string ToString() => _name;
        }
    }

    public sealed class Rules
    {
        public static readonly Rules Default = new Rules();

        internal bool AutoConcreteTypeResolution { get; set; }

        internal bool ThrowOnRegisteringDisposableTransient { get; set; } = true;

        /// <summary>[ImportingConstructor], [Import] and [ImportEx] are honoured.</summary>
        internal bool AttributedModel { get; set; }

        /// <summary>Several registrations may share one service key.</summary>
        internal bool MultipleSameContractNames { get; set; }

        /// <summary>An unregistered concrete class resolves as a transient.</summary>
        public Rules WithAutoConcreteTypeResolution() => With(r => r.AutoConcreteTypeResolution = true);

        /// <summary>Registering a disposable transient in code no longer throws (it is then not disposed by the container).</summary>
        public Rules WithoutThrowOnRegisteringDisposableTransient() => With(r => r.ThrowOnRegisteringDisposableTransient = false);

        internal Rules With(Action<Rules> change)
        {
            var rules = (Rules)MemberwiseClone();
            change(rules);
            return rules;
        }
    }

    public sealed class Setup
    {
        internal static readonly Setup Default = new Setup(false);

        private Setup(bool trackDisposableTransient) => TrackDisposableTransient = trackDisposableTransient;

        internal bool TrackDisposableTransient { get; }

        /// <param name="trackDisposableTransient">The container disposes the disposable transients it made when it is disposed.</param>
        public static Setup With(bool trackDisposableTransient = false) => new Setup(trackDisposableTransient);
    }

    /// <summary>How the service is made: a constructor call whose <see cref="Arg.Of{T}()"/> arguments are resolved.</summary>
    public class Made
    {
        internal Made(LambdaExpression expression) => Expression = expression;

        internal LambdaExpression Expression { get; }

        internal Type ImplementationType => Expression.Body.Type;

        public static Made Of<TService>(Expression<Func<TService>> serviceReturningExpr) => new Made(serviceReturningExpr);
    }

    /// <summary>Inside <see cref="Made.Of{TService}"/>: an argument that the container resolves.</summary>
    public static class Arg
    {
        public static T Of<T>() => default;
    }

    public struct ServiceRegistrationInfo
    {
        internal ServiceRegistrationInfo(Type serviceType, Type implementationType, object serviceKey)
        {
            ServiceType = serviceType;
            ImplementationType = implementationType;
            OptionalServiceKey = serviceKey;
        }

        public Type ServiceType { get; }

        public Type ImplementationType { get; }

        public object OptionalServiceKey { get; }

        public override string ToString() =>
            $"{ServiceType} -> {ImplementationType?.ToString() ?? "delegate"}{(OptionalServiceKey == null ? "" : " with key " + OptionalServiceKey)}";
    }

    /// <summary>Resolves the registered services each time it is enumerated, not when it is injected.</summary>
    public sealed class LazyEnumerable<TService> : IEnumerable<TService>
    {
        private readonly IEnumerable<TService> _items;

        public LazyEnumerable(IEnumerable<TService> items) => _items = items;

        public IEnumerator<TService> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class Error
    {
        public const int UnableToResolveUnknownService = 1;
        public const int UnableToResolveFromRegisteredServices = 2;
        public const int ExpectedSingleDefaultFactory = 3;
        public const int RecursiveDependencyDetected = 4;
        public const int UnableToSelectConstructor = 5;
        public const int ContainerIsDisposed = 6;
        public const int UnableToRegisterDuplicateKey = 7;
        public const int ServiceIsAlreadyRegistered = 8;
        public const int RegisteredDisposableTransientWontBeDisposedByContainer = 9;
        public const int WaitForScopedServiceIsCreatedTimeoutExpired = 10;
        public const int RegisteringImplementationNotAssignableToServiceType = 11;
        public const int UnexpectedMadeExpression = 12;
    }

    public class ContainerException : InvalidOperationException
    {
        private readonly Type _serviceType;

        internal ContainerException(int error, string message, Type serviceType = null)
            : base(message)
        {
            Error = error;
            _serviceType = serviceType;
        }

        /// <summary>One of the <see cref="DryIoc.Error"/> codes.</summary>
        public int Error { get; }

        /// <summary>What the container holds for the service that failed, or null when the error is about no service.</summary>
        public string TryGetDetails(IContainer container)
        {
            if (_serviceType == null || container == null || container.IsDisposed)
            {
                return null;
            }

            var openType = _serviceType.IsGenericType ? _serviceType.GetGenericTypeDefinition() : _serviceType;
            var registrations = container.GetServiceRegistrations()
                .Where(r => r.ServiceType == _serviceType || r.ServiceType == openType)
                .ToList();
            var details = new StringBuilder(Message);
            details.Append(registrations.Count == 0 ? $" No registration of {_serviceType}." : " Registered: ");
            details.Append(string.Join("; ", registrations));
            return details.ToString();
        }
    }

    /// <summary>The store of the objects the container owns.</summary>
    public sealed class Scope
    {
        /// <summary>How long (in Environment.TickCount ticks, i.e. milliseconds) a resolve waits for another thread that is making the same singleton.</summary>
        public static int WaitForScopedServiceIsCreatedTimeoutTicks = 5000;

        private readonly List<IDisposable> _disposables = new List<IDisposable>();

        internal void Track(IDisposable disposable)
        {
            lock (_disposables)
            {
                _disposables.Add(disposable);
            }
        }

        /// <summary>Disposes in the reverse order of creation; every object gets its turn, the first failure is rethrown.</summary>
        internal void DisposeAll()
        {
            IDisposable[] disposables;
            lock (_disposables)
            {
                disposables = _disposables.AsEnumerable().Reverse().ToArray();
                _disposables.Clear();
            }

            Exception first = null;
            foreach (var disposable in disposables)
            {
                try
                {
                    disposable.Dispose();
                }
                catch (Exception e)
                {
                    first = first ?? e;
                }
            }

            if (first != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(first).Throw();
            }
        }
    }

    public static class Registrator
    {
        /// <summary>Registers TImplementation as TService; with no reuse given, a new object at each resolve.</summary>
        public static void Register<TService, TImplementation>(this IContainer container, IReuse reuse = null, Made made = null,
            Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null)
            where TImplementation : TService =>
            container.Register(typeof(TService), typeof(TImplementation), reuse, made, setup, ifAlreadyRegistered, serviceKey);

        /// <summary>Registers the type as itself, or, with <paramref name="made"/>, as the service that the expression makes.</summary>
        public static void Register<TService>(this IContainer container, IReuse reuse = null, Made made = null,
            Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null) =>
            container.Register(typeof(TService), made == null ? typeof(TService) : null, reuse, made, setup, ifAlreadyRegistered, serviceKey);

        public static void RegisterDelegate<TService>(this IContainer container, Func<IResolverContext, TService> factoryDelegate,
            IReuse reuse = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null) =>
            container.RegisterDelegate(typeof(TService), r => factoryDelegate(r), reuse, ifAlreadyRegistered, serviceKey);

        /// <summary>Replaces what was registered for the service before, unless told otherwise.</summary>
        public static void RegisterInstance<TService>(this IContainer container, TService instance,
            IfAlreadyRegistered ifAlreadyRegistered = IfAlreadyRegistered.Replace, object serviceKey = null) =>
            container.RegisterInstance(typeof(TService), instance, ifAlreadyRegistered, serviceKey);

        public static void RegisterInstance(this IContainer container, Type serviceType, object instance,
            IfAlreadyRegistered ifAlreadyRegistered = IfAlreadyRegistered.Replace, object serviceKey = null) =>
            container.RegisterInstance(serviceType, instance, (IfAlreadyRegistered?)ifAlreadyRegistered, serviceKey);

        public static bool IsRegistered<TService>(this IContainer container, object serviceKey = null) =>
            container.IsRegistered(typeof(TService), serviceKey);

        public static bool IsRegistered(this IContainer container, Type serviceType) =>
            container.IsRegistered(serviceType, null);
    }

    public static class Resolver
    {
        public static TService Resolve<TService>(this IResolver resolver) =>
            (TService)resolver.Resolve(typeof(TService), null, IfUnresolved.Throw, null, null);

        /// <summary>The same, called as a plain static method (also through <c>using static DryIoc.Resolver</c>).</summary>
        public static TService Resolve<TService>(IContainer container) => container.Resolve<TService>();

        public static TService Resolve<TService>(this IResolver resolver, object serviceKey, IfUnresolved ifUnresolved = IfUnresolved.Throw) =>
            (TService)resolver.Resolve(typeof(TService), serviceKey, ifUnresolved, null, null);

        /// <summary>Resolves the registration of <paramref name="requiredServiceType"/> and hands it out as TService.</summary>
        public static TService Resolve<TService>(this IResolver resolver, Type requiredServiceType) =>
            (TService)resolver.Resolve(typeof(TService), null, IfUnresolved.Throw, requiredServiceType, null);

        /// <summary>The arguments go, by type, to the constructor of the service made.</summary>
        public static TService Resolve<TService>(this IResolver resolver, object[] args) =>
            (TService)resolver.Resolve(typeof(TService), null, IfUnresolved.Throw, null, args);

        public static object Resolve(this IResolver resolver, Type serviceType) =>
            resolver.Resolve(serviceType, null, IfUnresolved.Throw, null, null);

        public static object Resolve(this IResolver resolver, Type serviceType, IfUnresolved ifUnresolved) =>
            resolver.Resolve(serviceType, null, ifUnresolved, null, null);

        public static object Resolve(this IResolver resolver, Type serviceType, object serviceKey) =>
            resolver.Resolve(serviceType, serviceKey, IfUnresolved.Throw, null, null);

        public static IEnumerable<TService> ResolveMany<TService>(this IResolver resolver) =>
            resolver.ResolveMany(typeof(TService)).Cast<TService>();
    }
}
