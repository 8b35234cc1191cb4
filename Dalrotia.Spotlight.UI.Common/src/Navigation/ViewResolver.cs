/*
 * Maps string keys to the UserControl, Window and ViewModel types registered in the container as
 * themselves, then resolves instances from the container. Each type map is built lazily and
 * rebuilt when a lookup misses, so types registered later can still be found. Resolved view models
 * are cached per key.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using DryIoc;
using DryIocAttributes;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Common.Navigation
{
    [ExportEx(typeof(IViewResolver), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class ViewResolver : IViewResolver
    {
        private readonly IContainer _container;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ViewResolver>();
        /// <summary>
        /// Holds view models resolved through GetViewModelByView, keyed by class name. It is also
        /// the lock for reading it and for rebuilding the view-model map.
        /// </summary>
        private readonly IDictionary<string, IViewModelEvents> _viewModelsCache;
        private readonly Lazy<IDictionary<string, Type>> _vmRegistrations;
        private readonly Lazy<IDictionary<string, Type>> _viewRegistrations;
        private readonly Lazy<IDictionary<string, Type>> _windowRegistrations;
        /// <summary>
        /// Lets RebuildCache&lt;T&gt; find the map for T. Only UserControl, Window and ViewModel
        /// have entries here, so any other T makes the lookup throw.
        /// </summary>
        private readonly IDictionary<Type, Lazy<IDictionary<string, Type>>> _cacheMap;

        public ViewResolver(IContainer container)
        {
            _container = container;
            _viewRegistrations = BuildCache<UserControl>();
            _windowRegistrations = BuildCache<Window>();
            _vmRegistrations = BuildCache<ViewModel>();

            _viewModelsCache = new Dictionary<string, IViewModelEvents>();
            _cacheMap = new Dictionary<Type, Lazy<IDictionary<string, Type>>>
            {
                { typeof(UserControl), _viewRegistrations },
                { typeof(Window), _windowRegistrations },
                { typeof(ViewModel), _vmRegistrations }
            };
        }

        public string GetViewKey<T>()
        {
            return GetViewKey(typeof(T));
        }

        public string GetViewKey(Type type)
        {
            var name = type.Name;
            // For example, HomeViewModel gives Home. Any other name, such as SettingsWindow, is
            // logged and returned unchanged.
            if (name.EndsWith("ViewModel"))
            {
                return name.Substring(0, name.LastIndexOf("ViewModel", StringComparison.OrdinalIgnoreCase));
            }

            _logger.Warning("Cannot generate viewKey from: {ViewModelName}", name);
            return name;
        }

        public object GetView<T>()
        {
            var viewKey = GetViewKey<T>();
            return GetView(viewKey);
        }

        public object GetView(string viewKey)
        {
            var viewType = GetViewType(viewKey);
            return viewType != null ? _container.Resolve(viewType) : null;
        }

        public Maybe<Window> GetWindow(string name)
        {
            return GetWindowType(name).Select(type => _container.Resolve<Window>(type));
        }

        public IViewModelEvents GetViewModelByView(string view)
        {
            // Registrations are keyed by class name, so the view Home looks up HomeViewModel.
            var key = view + "ViewModel";

            lock (_viewModelsCache)
            {
                if (_viewModelsCache.TryGetValue(key, out var viewModelEvents))
                {
                    return viewModelEvents;
                }
            }

            // On a miss, the view-model map is rebuilt under the cache lock. If the key is still
            // absent, GetViewModel returns null.
            if (!_vmRegistrations.Value.ContainsKey(key))
            {
                lock (_viewModelsCache)
                {
                    RebuildCache<ViewModel>();
                }
            }
            return GetViewModel(key);
        }

        public object GetView(IViewModel vm)
        {
            var key = GetViewKey(vm.GetType());
            return GetView(key);
        }

        /// <summary>
        /// Gets a registered view by its key.
        /// Might rebuild the cache of views if needed.
        /// </summary>
        public Type GetViewType(string viewKey)
        {
            if (_viewRegistrations.Value.TryGetValue(viewKey, out var type))
            {
                return type;
            }

            RebuildCache<UserControl>();
            return _viewRegistrations.Value.TryGetValue(viewKey, out type) ? type : null;
        }

        private IViewModelEvents GetViewModel(string key)
        {
            IViewModelEvents model = null;

            if (_vmRegistrations.Value.TryGetValue(key, out var type))
            {
                var vm = _container.Resolve<IViewModelEvents>(type);
                model = vm;

                // Each successful lookup resolves from the container and overwrites any cached
                // entry for the key.
                lock (_viewModelsCache)
                {
                    _viewModelsCache[key] = vm;
                }
            }

            return model;
        }

        private Maybe<Type> GetWindowType(string windowName)
        {
            if (_windowRegistrations.Value.TryGetValue(windowName, out var type))
            {
                return type;
            }

            RebuildCache<Window>();
            return _windowRegistrations.Value.TryGetValue(windowName, out type) ? type : Maybe<Type>.None;
        }

        private void RebuildCache<T>()
        {
            var type = typeof(T);
            var cache = _cacheMap[type].Value;
            // Clears and refills the lazy map's dictionary in place, so the Lazy keeps serving the
            // same instance with fresh contents. Reading Value first builds the map if it has not
            // been built yet.
            cache.Clear();

            GetRegistrations(type)
                .ForEach(item => { cache.Add(item.Key, item.Value); });
        }

        private Lazy<IDictionary<string, Type>> BuildCache<T>()
        {
            return new Lazy<IDictionary<string, Type>>(() => GetRegistrations(typeof(T)));
        }

        private IDictionary<string, Type> GetRegistrations(Type type)
        {
            // Keeps registrations whose implementation type is assignable to the requested base
            // and is also the service type. Keys are short class names, so two such types with the
            // same name make ToDictionary throw.
            return _container.GetServiceRegistrations()
                .Where(r => type.IsAssignableFrom(r.ImplementationType) && r.ImplementationType == r.ServiceType)
                .ToDictionary(k => k.ImplementationType.Name, v => v.ImplementationType);
        }
    }
}
