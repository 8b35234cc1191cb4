// Replaces the DryIoc library's Container: registrations, constructor injection, reuse, the Lazy/Func/collection wrappers, keyed and open-generic services, disposal.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using DryIocAttributes;

namespace DryIoc
{
    public sealed class Container : IContainer
    {
        private static readonly object Unresolved = new object();

        private static readonly Type[] CollectionTypes =
        {
            typeof(IEnumerable<>), typeof(IList<>), typeof(ICollection<>), typeof(IReadOnlyList<>), typeof(IReadOnlyCollection<>)
        };

        private readonly object _lock = new object();
        private readonly Dictionary<Type, List<Registration>> _registrations = new Dictionary<Type, List<Registration>>();
        private readonly ConcurrentDictionary<Type, Factory> _autoConcrete = new ConcurrentDictionary<Type, Factory>();
        private readonly Scope _scope = new Scope();
        private int _order;
        private int _disposed;

        public Container(Rules rules = null)
        {
            Rules = rules ?? Rules.Default;
        }

        public Container(Func<Rules, Rules> configure)
            : this(configure(Rules.Default))
        {
        }

        internal Rules Rules { get; set; }

        public bool IsDisposed => Volatile.Read(ref _disposed) == 1;

        /// <summary>Disposes the singletons and tracked transients the container made, last made first; registered instances stay the caller's.</summary>
        public void Dispose()
        {
            if (Interlocked.Exchange(ref _disposed, 1) == 1)
            {
                return;
            }

            _scope.DisposeAll();
        }

        #region Registration

        public void Register(Type serviceType, Type implementationType, IReuse reuse, Made made, Setup setup,
            IfAlreadyRegistered? ifAlreadyRegistered, object serviceKey)
        {
            implementationType = implementationType ?? made?.ImplementationType
                                 ?? throw new ArgumentNullException(nameof(implementationType));
            setup = setup ?? Setup.Default;
            reuse = reuse ?? Reuse.Transient;
            if (reuse == Reuse.Transient && !setup.TrackDisposableTransient && Rules.ThrowOnRegisteringDisposableTransient
                && typeof(IDisposable).IsAssignableFrom(implementationType))
            {
                throw new ContainerException(Error.RegisteredDisposableTransientWontBeDisposedByContainer,
                    $"Registered disposable transient {implementationType} would not be disposed by the container; " +
                    "use Setup.With(trackDisposableTransient: true) or Rules.WithoutThrowOnRegisteringDisposableTransient().", serviceType);
            }

            var factory = new Factory { ImplementationType = implementationType, Reuse = reuse, Made = made?.Expression, TrackDisposableTransient = setup.TrackDisposableTransient };
            AddRegistration(serviceType, serviceKey, factory, ToExportMode(ifAlreadyRegistered ?? IfAlreadyRegistered.AppendNotKeyed));
        }

        public void RegisterMany(Type[] serviceTypes, Type implementationType, IReuse reuse, IfAlreadyRegistered? ifAlreadyRegistered, object serviceKey)
        {
            var factory = new Factory { ImplementationType = implementationType, Reuse = reuse ?? Reuse.Transient };
            foreach (var serviceType in serviceTypes)
            {
                AddRegistration(serviceType, serviceKey, factory, ToExportMode(ifAlreadyRegistered ?? IfAlreadyRegistered.AppendNotKeyed));
            }
        }

        public void RegisterDelegate(Type serviceType, Func<IResolverContext, object> factoryDelegate, IReuse reuse,
            IfAlreadyRegistered? ifAlreadyRegistered, object serviceKey) =>
            AddRegistration(serviceType, serviceKey, new Factory { Delegate = factoryDelegate, Reuse = reuse ?? Reuse.Transient },
                ToExportMode(ifAlreadyRegistered ?? IfAlreadyRegistered.AppendNotKeyed));

        public void RegisterInstance(Type serviceType, object instance, IfAlreadyRegistered? ifAlreadyRegistered, object serviceKey)
        {
            if (instance != null && !serviceType.IsInstanceOfType(instance))
            {
                throw new ContainerException(Error.RegisteringImplementationNotAssignableToServiceType,
                    $"Instance of {instance.GetType()} is not assignable to {serviceType}.", serviceType);
            }

            AddRegistration(serviceType, serviceKey, new Factory { Instance = instance, HasInstance = true, Reuse = Reuse.Singleton },
                ToExportMode(ifAlreadyRegistered ?? IfAlreadyRegistered.Replace));
        }

        public bool IsRegistered(Type serviceType, object serviceKey) => Find(serviceType, serviceKey, false).Count > 0;

        public IEnumerable<ServiceRegistrationInfo> GetServiceRegistrations()
        {
            lock (_lock)
            {
                return _registrations.Values.SelectMany(list => list).OrderBy(r => r.Order)
                    .Select(r => new ServiceRegistrationInfo(r.ServiceType, r.Factory.KnownImplementationType, r.Key))
                    .ToList();
            }
        }

        /// <summary>An exported class: one factory (so one singleton) under each of its exports, with the IfAlreadyExported mode of each.</summary>
        internal void RegisterExport(Type serviceType, object serviceKey, Factory factory, IfAlreadyExported mode)
        {
            var made = factory.KnownImplementationType;
            var assignable = serviceType.IsGenericTypeDefinition
                ? made.ContainsGenericParameters
                : serviceType.IsAssignableFrom(made);
            if (!assignable)
            {
                throw new ContainerException(Error.RegisteringImplementationNotAssignableToServiceType,
                    $"Exported {made} is not assignable to {serviceType}.", serviceType);
            }

            AddRegistration(serviceType, serviceKey, factory, mode);
        }

        private static IfAlreadyExported ToExportMode(IfAlreadyRegistered ifAlreadyRegistered) =>
            (IfAlreadyExported)Enum.Parse(typeof(IfAlreadyExported), ifAlreadyRegistered.ToString());

        private void AddRegistration(Type serviceType, object serviceKey, Factory factory, IfAlreadyExported mode)
        {
            lock (_lock)
            {
                ThrowIfDisposed();
                if (!_registrations.TryGetValue(serviceType, out var list))
                {
                    _registrations[serviceType] = list = new List<Registration>();
                }

                // NotRegisterDefault adds no second default; under a key it appends like AppendNotKeyed.
                if (mode == IfAlreadyExported.NotRegisterDefault && serviceKey != null)
                {
                    mode = IfAlreadyExported.AppendNotKeyed;
                }

                var existing = list.Where(r => Equals(r.Key, serviceKey)).ToList();
                if (existing.Count > 0)
                {
                    switch (mode)
                    {
                        case IfAlreadyExported.Throw:
                            throw new ContainerException(Error.ServiceIsAlreadyRegistered,
                                $"{serviceType}{KeyText(serviceKey)} is already registered as {existing[0].Factory.KnownImplementationType}.", serviceType);
                        case IfAlreadyExported.Keep:
                        case IfAlreadyExported.NotRegisterDefault:
                            return;
                        case IfAlreadyExported.Replace:
                            list.RemoveAll(existing.Contains);
                            break;
                        default:
                            if (serviceKey != null && !Rules.MultipleSameContractNames)
                            {
                                throw new ContainerException(Error.UnableToRegisterDuplicateKey,
                                    $"{serviceType} is already registered{KeyText(serviceKey)}.", serviceType);
                            }

                            // The same class registered again for the service takes the place of its earlier registration
                            // (e.g. a module re-registers a view model as a shared singleton); other classes and instances are appended.
                            list.RemoveAll(r => factory.ImplementationType != null && existing.Contains(r) && r.Factory.ImplementationType == factory.ImplementationType);
                            break;
                    }
                }

                list.Add(new Registration { ServiceType = serviceType, Key = serviceKey, Factory = factory, Order = ++_order });
            }
        }

        #endregion

        #region Resolution

        public object Resolve(Type serviceType, object serviceKey, IfUnresolved ifUnresolved, Type requiredServiceType, object[] args)
        {
            var arguments = args == null || args.Length == 0 ? null : new Args(args, args.Select(a => a?.GetType()).ToArray());
            var result = ResolveCore(serviceType, serviceKey, requiredServiceType, arguments, null, ifUnresolved == IfUnresolved.Throw);
            return result == Unresolved ? null : result;
        }

        public IEnumerable<object> ResolveMany(Type serviceType)
        {
            ThrowIfDisposed();
            var found = Find(serviceType, null, true);
            var factories = new HashSet<Factory>(found.Select(f => f.Registration.Factory));
            lock (_lock)
            {
                found.AddRange(_registrations.Values.SelectMany(list => list).OrderBy(r => r.Order)
                    .Where(r => r.Factory.KnownImplementationType is Type type && !type.ContainsGenericParameters
                                && serviceType.IsAssignableFrom(type) && factories.Add(r.Factory))
                    .Select(r => new Found(r, r.Factory)));
            }

            return found.Select(f => Produce(f.Factory, f.Registration.ServiceType, f.Registration.Key, null, null)).ToList();
        }

        private object ResolveCore(Type serviceType, object serviceKey, Type requiredServiceType, Args args, Path path, bool throwIfUnresolved)
        {
            ThrowIfDisposed();
            var lookupType = requiredServiceType ?? serviceType;
            var found = Find(lookupType, serviceKey, false);
            if (found.Count == 1)
            {
                return Produce(found[0].Factory, lookupType, serviceKey, args, path);
            }

            if (found.Count > 1)
            {
                throw new ContainerException(Error.ExpectedSingleDefaultFactory,
                    $"Expected a single registration of {lookupType}{KeyText(serviceKey)} but found {found.Count}: " +
                    string.Join(", ", found.Select(f => f.Factory.KnownImplementationType)) + PathText(path), lookupType);
            }

            if (TryResolveWrapper(lookupType, serviceKey, path, out var wrapper))
            {
                return wrapper;
            }

            if (serviceKey == null && IsContainerType(lookupType))
            {
                return this;
            }

            if (serviceKey == null && Rules.AutoConcreteTypeResolution && IsConcrete(lookupType))
            {
                return Produce(_autoConcrete.GetOrAdd(lookupType, t => new Factory { ImplementationType = t, Reuse = Reuse.Transient }),
                    lookupType, null, args, path);
            }

            if (!throwIfUnresolved)
            {
                return Unresolved;
            }

            var others = Find(lookupType, null, true);
            throw new ContainerException(others.Count > 0 ? Error.UnableToResolveFromRegisteredServices : Error.UnableToResolveUnknownService,
                $"Unable to resolve {lookupType}{KeyText(serviceKey)}: " + (others.Count == 0 ? "it is not registered"
                    : "registered only with " + string.Join(", ", others.Select(f => f.Registration.Key == null ? "no key" : "key " + f.Registration.Key)))
                + PathText(path), lookupType);
        }

        /// <summary>
        /// Registrations for the type (closed, or open generic closed to it); all keys when <paramref name="anyKey"/>.
        /// For one service (not <paramref name="anyKey"/>) a closed registration hides the open generic ones.
        /// </summary>
        private List<Found> Find(Type serviceType, object serviceKey, bool anyKey)
        {
            var found = new List<Found>();
            lock (_lock)
            {
                if (_registrations.TryGetValue(serviceType, out var list))
                {
                    found.AddRange(list.Where(r => anyKey && serviceKey == null || Equals(r.Key, serviceKey)).Select(r => new Found(r, r.Factory)));
                }

                if ((anyKey || found.Count == 0) && serviceType.IsGenericType && !serviceType.IsGenericTypeDefinition
                    && _registrations.TryGetValue(serviceType.GetGenericTypeDefinition(), out var open))
                {
                    foreach (var registration in open.Where(r => anyKey && serviceKey == null || Equals(r.Key, serviceKey)))
                    {
                        var closed = registration.Factory.CloseFor(serviceType);
                        if (closed != null)
                        {
                            found.Add(new Found(registration, closed));
                        }
                    }
                }
            }

            return found;
        }

        private object Produce(Factory factory, Type serviceType, object serviceKey, Args args, Path parent)
        {
            ThrowIfDisposed();
            if (factory.HasInstance)
            {
                return factory.Instance;
            }

            var path = new Path(serviceType, serviceKey, factory, parent);
            if (factory.Reuse != Reuse.Singleton)
            {
                path.ThrowIfRecursive();
                var made = Construct(factory, args, path);
                if (factory.TrackDisposableTransient && made is IDisposable disposable)
                {
                    _scope.Track(disposable);
                }

                return made;
            }

            if (factory.Created)
            {
                return factory.Value;
            }

            path.ThrowIfRecursive();
            if (factory.CreatingThread == Thread.CurrentThread)
            {
                throw new ContainerException(Error.RecursiveDependencyDetected,
                    $"Recursive dependency: {factory.KnownImplementationType} is resolved again while it is being made{PathText(path)}", serviceType);
            }

            if (!Monitor.TryEnter(factory, Scope.WaitForScopedServiceIsCreatedTimeoutTicks))
            {
                throw new ContainerException(Error.WaitForScopedServiceIsCreatedTimeoutExpired,
                    $"Waited {Scope.WaitForScopedServiceIsCreatedTimeoutTicks} ms for another thread making {factory.KnownImplementationType}{PathText(path)}", serviceType);
            }

            try
            {
                if (!factory.Created)
                {
                    factory.CreatingThread = Thread.CurrentThread;
                    var value = Construct(factory, args, path);
                    if (value is IDisposable disposable)
                    {
                        _scope.Track(disposable);
                    }

                    factory.Value = value;
                    factory.Created = true;
                }

                return factory.Value;
            }
            finally
            {
                factory.CreatingThread = null;
                Monitor.Exit(factory);
            }
        }

        private object Construct(Factory factory, Args args, Path path)
        {
            if (factory.Delegate != null)
            {
                return factory.Delegate(this);
            }

            if (factory.Made != null)
            {
                return ConstructMade(factory.Made, path);
            }

            if (factory.Member != null)
            {
                return ConstructByMember(factory, args, path);
            }

            var constructor = SelectConstructor(factory.ImplementationType, args, path);
            var values = constructor.GetParameters().Select(p => ResolveParameter(p, args, path)).ToArray();
            return Invoke(constructor, values);
        }

        /// <summary>Calls the exported member on the instance its owner factory gives (none when static), its parameters resolved like a constructor's.</summary>
        private object ConstructByMember(Factory factory, Args args, Path path)
        {
            var owner = factory.Owner == null ? null : Produce(factory.Owner, factory.Owner.ImplementationType, null, null, path);
            switch (factory.Member)
            {
                case MethodInfo method:
                    var values = method.GetParameters().Select(p => ResolveParameter(p, args, path)).ToArray();
                    try
                    {
                        return method.Invoke(owner, values);
                    }
                    catch (TargetInvocationException e) when (e.InnerException != null)
                    {
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                        throw;
                    }
                case PropertyInfo property:
                    return property.GetValue(owner);
                default:
                    return ((FieldInfo)factory.Member).GetValue(owner);
            }
        }

        private object ConstructMade(LambdaExpression made, Path path)
        {
            if (!(made.Body is NewExpression newExpression))
            {
                throw new ContainerException(Error.UnexpectedMadeExpression, $"Made.Of expects a constructor call, got {made.Body}.", made.Body.Type);
            }

            var values = newExpression.Arguments
                .Select(a => a is MethodCallExpression call && call.Method.DeclaringType == typeof(Arg)
                    ? ResolveCore(call.Method.GetGenericArguments()[0], null, null, null, path, true)
                    : Expression.Lambda<Func<object>>(Expression.Convert(a, typeof(object))).Compile()())
                .ToArray();
            return Invoke(newExpression.Constructor, values);
        }

        /// <summary>[ImportingConstructor] under the attributed model; else the one public constructor; else the one with most parameters that all resolve.</summary>
        private ConstructorInfo SelectConstructor(Type type, Args args, Path path)
        {
            var all = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var importing = Rules.AttributedModel ? all.Where(c => c.IsDefined(typeof(ImportingConstructorAttribute), false)).ToArray() : new ConstructorInfo[0];
            if (importing.Length == 1)
            {
                return importing[0];
            }

            var candidates = all.Where(c => c.IsPublic).ToArray();
            if (candidates.Length == 0)
            {
                candidates = all.Where(c => !c.IsPrivate).ToArray();
            }

            if (candidates.Length == 1)
            {
                return candidates[0];
            }

            var selected = candidates.OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => p.IsOptional || args?.CanSupply(p.ParameterType) == true || CanResolve(p)));
            return selected ?? throw new ContainerException(Error.UnableToSelectConstructor,
                $"No constructor of {type} has all its parameters resolvable{PathText(path)}", type);
        }

        private object ResolveParameter(ParameterInfo parameter, Args args, Path path)
        {
            if (args != null && args.TryTake(parameter.ParameterType, out var arg))
            {
                return arg;
            }

            var (key, requiredType) = GetImport(parameter);
            var value = ResolveCore(parameter.ParameterType, key, requiredType, null, path, !parameter.IsOptional);
            if (value != Unresolved)
            {
                return value;
            }

            return parameter.HasDefaultValue ? parameter.DefaultValue
                : parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null;
        }

        private (object Key, Type RequiredType) GetImport(ParameterInfo parameter)
        {
            if (Rules.AttributedModel)
            {
                if (parameter.GetCustomAttribute<ImportExAttribute>() is ImportExAttribute importEx)
                {
                    return (importEx.ContractKey, importEx.ContractType);
                }

                if (parameter.GetCustomAttribute<ImportAttribute>() is ImportAttribute import)
                {
                    return (import.ContractName, import.ContractType);
                }
            }

            return (null, null);
        }

        /// <summary>Whether the parameter would resolve, without making anything (used to choose a constructor).</summary>
        private bool CanResolve(ParameterInfo parameter)
        {
            var (key, requiredType) = GetImport(parameter);
            return CanResolve(requiredType ?? parameter.ParameterType, key);
        }

        private bool CanResolve(Type type, object key)
        {
            var count = Find(type, key, false).Count;
            if (count > 0)
            {
                return count == 1;
            }

            if (type.IsArray || type.IsGenericType && (CollectionTypes.Contains(type.GetGenericTypeDefinition()) || type.GetGenericTypeDefinition() == typeof(LazyEnumerable<>)))
            {
                return true;
            }

            if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Lazy<>) || IsFunc(type)))
            {
                return CanResolve(type.GetGenericArguments().Last(), key);
            }

            return key == null && (IsContainerType(type) || Rules.AutoConcreteTypeResolution && IsConcrete(type));
        }

        #endregion

        #region Wrappers

        private bool TryResolveWrapper(Type type, object key, Path path, out object wrapper)
        {
            wrapper = null;
            if (type.IsArray)
            {
                wrapper = ToArray(type.GetElementType(), ResolveItems(type.GetElementType(), key, path));
                return true;
            }

            if (!type.IsGenericType)
            {
                return false;
            }

            var definition = type.GetGenericTypeDefinition();
            var arguments = type.GetGenericArguments();
            if (CollectionTypes.Contains(definition))
            {
                wrapper = ToArray(arguments[0], ResolveItems(arguments[0], key, path));
            }
            else if (definition == typeof(LazyEnumerable<>))
            {
                wrapper = CallGeneric(nameof(LazyEnumerableOf), arguments, key);
            }
            else if (definition == typeof(Lazy<>))
            {
                wrapper = CallGeneric(nameof(LazyOf), arguments, key, null);
            }
            else if (IsFunc(type) && arguments.Length <= 4)
            {
                wrapper = CallGeneric("Func" + (arguments.Length - 1), arguments, key);
            }

            return wrapper != null;
        }

        /// <summary>One item per registration of the service (all keys unless one is given); items may be Lazy&lt;T&gt; or KeyValuePair&lt;TKey, T or Lazy&lt;T&gt;&gt;.</summary>
        private IEnumerable<object> ResolveItems(Type itemType, object key, Path path)
        {
            Type keyType = null;
            var valueType = itemType;
            if (itemType.IsGenericType && itemType.GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
            {
                keyType = itemType.GetGenericArguments()[0];
                valueType = itemType.GetGenericArguments()[1];
            }

            var lazy = valueType.IsGenericType && valueType.GetGenericTypeDefinition() == typeof(Lazy<>);
            var serviceType = lazy ? valueType.GetGenericArguments()[0] : valueType;
            foreach (var found in Find(serviceType, key, true))
            {
                var registration = found.Registration;
                if (keyType != null && !keyType.IsInstanceOfType(registration.Key))
                {
                    continue;
                }

                var value = lazy
                    ? CallGeneric(nameof(LazyOf), new[] { serviceType }, registration.Key, found.Factory)
                    : Produce(found.Factory, serviceType, registration.Key, null, path);
                yield return keyType == null ? value : Activator.CreateInstance(itemType, registration.Key, value);
            }
        }

        private static Array ToArray(Type itemType, IEnumerable<object> items)
        {
            var list = items.ToList();
            var array = Array.CreateInstance(itemType, list.Count);
            for (var i = 0; i < list.Count; i++)
            {
                array.SetValue(list[i], i);
            }

            return array;
        }

        private object CallGeneric(string method, Type[] typeArguments, params object[] arguments) =>
            typeof(Container).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)
                .MakeGenericMethod(typeArguments).Invoke(this, arguments);

        private LazyEnumerable<T> LazyEnumerableOf<T>(object key) => new LazyEnumerable<T>(ResolveItems(typeof(T), key, null).Cast<T>());

        /// <summary>Resolves on first Value; through the given factory when the Lazy is one item of a collection.</summary>
        private Lazy<T> LazyOf<T>(object key, Factory factory) =>
            new Lazy<T>(() => (T)(factory == null ? ResolveCore(typeof(T), key, null, null, null, true) : Produce(factory, typeof(T), key, null, null)));

        private Func<T> Func0<T>(object key) => () => (T)ResolveWithArgs(typeof(T), key);

        private Func<A, T> Func1<A, T>(object key) => a => (T)ResolveWithArgs(typeof(T), key, (typeof(A), a));

        private Func<A, B, T> Func2<A, B, T>(object key) => (a, b) => (T)ResolveWithArgs(typeof(T), key, (typeof(A), a), (typeof(B), b));

        private Func<A, B, C, T> Func3<A, B, C, T>(object key) =>
            (a, b, c) => (T)ResolveWithArgs(typeof(T), key, (typeof(A), a), (typeof(B), b), (typeof(C), c));

        private object ResolveWithArgs(Type type, object key, params (Type Type, object Value)[] args) =>
            ResolveCore(type, key, null, args.Length == 0 ? null : new Args(args.Select(a => a.Value).ToArray(), args.Select(a => a.Type).ToArray()), null, true);

        #endregion

        #region Helpers

        private static bool IsFunc(Type type) =>
            type.IsGenericType && type.GetGenericTypeDefinition().FullName?.StartsWith("System.Func`") == true;

        private static bool IsContainerType(Type type) =>
            type == typeof(IContainer) || type == typeof(IResolver) || type == typeof(IResolverContext)
            || type == typeof(IRegistrator) || type == typeof(Container);

        private static bool IsConcrete(Type type) =>
            type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && !type.IsArray && type != typeof(string)
            && type != typeof(object) && !typeof(Delegate).IsAssignableFrom(type)
            && type.GetConstructors(BindingFlags.Instance | BindingFlags.Public).Length > 0;

        private static object Invoke(ConstructorInfo constructor, object[] values)
        {
            try
            {
                return constructor.Invoke(values);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private void ThrowIfDisposed()
        {
            if (IsDisposed)
            {
                throw new ContainerException(Error.ContainerIsDisposed, "Container is disposed.");
            }
        }

        private static string KeyText(object key) => key == null ? "" : $" with key {key}";

        private static string PathText(Path path) => path == null ? "." : $" (in {path}).";

        #endregion

        private readonly struct Found
        {
            public Found(Registration registration, Factory factory)
            {
                Registration = registration;
                Factory = factory;
            }

            public Registration Registration { get; }

            public Factory Factory { get; }
        }

        private sealed class Registration
        {
            public Type ServiceType;
            public object Key;
            public Factory Factory;
            public int Order;
        }

        /// <summary>The resolution chain, for recursion checks and messages.</summary>
        private sealed class Path
        {
            private readonly Type _serviceType;
            private readonly object _key;
            private readonly Factory _factory;
            private readonly Path _parent;

            public Path(Type serviceType, object key, Factory factory, Path parent)
            {
                _serviceType = serviceType;
                _key = key;
                _factory = factory;
                _parent = parent;
            }

            public void ThrowIfRecursive()
            {
                for (var p = _parent; p != null; p = p._parent)
                {
                    if (p._factory == _factory)
                    {
                        throw new ContainerException(Error.RecursiveDependencyDetected, $"Recursive dependency detected (in {this}).", _serviceType);
                    }
                }
            }

            public override string ToString() =>
                $"{_serviceType.Name}{KeyText(_key)} as {_factory.KnownImplementationType?.Name ?? "delegate"}" + (_parent == null ? "" : " <- " + _parent);
        }

        /// <summary>Arguments given to a resolve, handed out by type to the constructor parameters, each once.</summary>
        private sealed class Args
        {
            private readonly object[] _values;
            private readonly Type[] _types;
            private readonly bool[] _used;

            public Args(object[] values, Type[] types)
            {
                _values = values;
                _types = types;
                _used = new bool[values.Length];
            }

            public bool CanSupply(Type type) => _types.Any(t => t != null && type.IsAssignableFrom(t));

            public bool TryTake(Type type, out object value)
            {
                for (var i = 0; i < _values.Length; i++)
                {
                    if (!_used[i] && _types[i] != null && type.IsAssignableFrom(_types[i]))
                    {
                        _used[i] = true;
                        value = _values[i];
                        return true;
                    }
                }

                value = null;
                return false;
            }
        }
    }

    /// <summary>How one registration makes its object, and the singleton it keeps.</summary>
    internal sealed class Factory
    {
        private readonly Dictionary<Type, Factory> _closed = new Dictionary<Type, Factory>();

        public Type ImplementationType;
        public IReuse Reuse;
        public bool TrackDisposableTransient;
        public LambdaExpression Made;
        public Func<IResolverContext, object> Delegate;
        public object Instance;
        public bool HasInstance;

        public volatile bool Created;
        public object Value;
        public Thread CreatingThread;

        /// <summary>An exported method, property or field that makes the object; <see cref="Owner"/> makes its instance (null when static).</summary>
        public MemberInfo Member;
        public Factory Owner;

        public Type KnownImplementationType => HasInstance ? Instance?.GetType() : Member != null ? ReturnType(Member) : ImplementationType;

        public static Type ReturnType(MemberInfo member) =>
            member is MethodInfo method ? method.ReturnType : member is PropertyInfo property ? property.PropertyType : ((FieldInfo)member).FieldType;

        /// <summary>For an open generic implementation: the closed factory serving the closed service type, or null when it does not fit.</summary>
        public Factory CloseFor(Type closedServiceType)
        {
            if (Member != null)
            {
                return CloseMethodFor(closedServiceType);
            }

            var implementation = CloseImplementation(ImplementationType, closedServiceType);
            if (implementation == null)
            {
                return null;
            }

            lock (_closed)
            {
                if (!_closed.TryGetValue(implementation, out var closed))
                {
                    _closed[implementation] = closed = new Factory { ImplementationType = implementation, Reuse = Reuse, TrackDisposableTransient = TrackDisposableTransient };
                }

                return closed;
            }
        }

        /// <summary>A generic factory method (such as CreateDefault&lt;T&gt;) closed by matching its return type to the service type.</summary>
        private Factory CloseMethodFor(Type closedServiceType)
        {
            var map = new Dictionary<Type, Type>();
            if (!(Member is MethodInfo method) || !method.IsGenericMethodDefinition || !Unify(method.ReturnType, closedServiceType, map))
            {
                return null;
            }

            var arguments = method.GetGenericArguments().Select(p => map.TryGetValue(p, out var a) ? a : null).ToArray();
            if (arguments.Any(a => a == null))
            {
                return null;
            }

            lock (_closed)
            {
                if (!_closed.TryGetValue(closedServiceType, out var closed))
                {
                    try
                    {
                        closed = new Factory { Member = method.MakeGenericMethod(arguments), Owner = Owner, Reuse = Reuse, TrackDisposableTransient = TrackDisposableTransient };
                    }
                    catch (ArgumentException)
                    {
                        // The arguments break a constraint of the method: it does not serve this type.
                    }

                    _closed[closedServiceType] = closed;
                }

                return closed;
            }
        }

        private static Type CloseImplementation(Type implementation, Type closedService)
        {
            if (implementation == null || !implementation.IsGenericTypeDefinition)
            {
                return null;
            }

            var serviceDefinition = closedService.GetGenericTypeDefinition();
            var patterns = implementation == serviceDefinition
                ? new[] { implementation }
                : implementation.GetInterfaces().Concat(BaseTypes(implementation))
                    .Where(t => t.IsGenericType && t.GetGenericTypeDefinition() == serviceDefinition);
            foreach (var pattern in patterns)
            {
                var map = new Dictionary<Type, Type>();
                if (!Unify(pattern, closedService, map))
                {
                    continue;
                }

                var arguments = implementation.GetGenericArguments().Select(p => map.TryGetValue(p, out var a) ? a : null).ToArray();
                if (arguments.Any(a => a == null))
                {
                    continue;
                }

                try
                {
                    return implementation.MakeGenericType(arguments);
                }
                catch (ArgumentException)
                {
                    // The arguments break a constraint of the implementation: it does not serve this type.
                }
            }

            return null;
        }

        private static IEnumerable<Type> BaseTypes(Type type)
        {
            for (var t = type.BaseType; t != null; t = t.BaseType)
            {
                yield return t;
            }
        }

        private static bool Unify(Type pattern, Type actual, Dictionary<Type, Type> map)
        {
            if (pattern.IsGenericParameter)
            {
                if (map.TryGetValue(pattern, out var bound))
                {
                    return bound == actual;
                }

                map[pattern] = actual;
                return true;
            }

            if (!pattern.ContainsGenericParameters)
            {
                return pattern == actual;
            }

            if (!actual.IsGenericType || pattern.GetGenericTypeDefinition() != actual.GetGenericTypeDefinition())
            {
                return false;
            }

            var patternArguments = pattern.GetGenericArguments();
            var actualArguments = actual.GetGenericArguments();
            return patternArguments.Zip(actualArguments, (p, a) => (p, a)).All(pair => Unify(pair.p, pair.a, map));
        }
    }
}
