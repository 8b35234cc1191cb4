// Replaces Prism.Wpf's regions (Prism.Regions): regions, the region manager and its attached properties, the view registry, the navigation services the bootstrapper registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using Prism.Ioc;
using Prism.Regions.Behaviors;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]

namespace Prism.Regions
{
    public interface IRegion
    {
        string Name { get; set; }

        ReadOnlyObservableCollection<object> Views { get; }

        ReadOnlyObservableCollection<object> ActiveViews { get; }

        IRegionManager RegionManager { get; set; }

        RegionBehaviorCollection Behaviors { get; }

        void Add(object view);

        void Activate(object view);

        void Deactivate(object view);
    }

    /// <summary>
    /// Holds views; any number of them can be active.
    /// </summary>
    public class Region : IRegion
    {
        private readonly ObservableCollection<object> _views = new ObservableCollection<object>();
        private readonly ObservableCollection<object> _activeViews = new ObservableCollection<object>();

        public Region()
        {
            Views = new ReadOnlyObservableCollection<object>(_views);
            ActiveViews = new ReadOnlyObservableCollection<object>(_activeViews);
            Behaviors = new RegionBehaviorCollection(this);
        }

        public string Name { get; set; }

        public IRegionManager RegionManager { get; set; }

        public ReadOnlyObservableCollection<object> Views { get; }

        public ReadOnlyObservableCollection<object> ActiveViews { get; }

        public RegionBehaviorCollection Behaviors { get; }

        public virtual void Add(object view)
        {
            if (_views.Contains(view))
                throw new InvalidOperationException($"The view is already in region '{Name}'");
            _views.Add(view);
        }

        public virtual void Activate(object view)
        {
            if (!_views.Contains(view))
                throw new ArgumentException($"The view is not in region '{Name}'", nameof(view));
            if (!_activeViews.Contains(view))
                _activeViews.Add(view);
        }

        public virtual void Deactivate(object view) => _activeViews.Remove(view);
    }

    /// <summary>
    /// At most one active view: activating one deactivates the others.
    /// </summary>
    public class SingleActiveRegion : Region
    {
        public override void Activate(object view)
        {
            foreach (var active in ActiveViews.Where(v => v != view).ToList())
                Deactivate(active);
            base.Activate(view);
        }
    }

    /// <summary>
    /// Every view is active while it is in the region.
    /// </summary>
    public class AllActiveRegion : Region
    {
        public override void Add(object view)
        {
            base.Add(view);
            base.Activate(view);
        }

        public override void Deactivate(object view) =>
            throw new InvalidOperationException("Views in this region cannot be deactivated");
    }

    public interface IRegionCollection : IEnumerable<IRegion>
    {
        IRegion this[string regionName] { get; }

        void Add(IRegion region);

        bool Remove(string regionName);
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
    }

    /// <summary>
    /// Regions are declared on controls with the RegionName attached property; they are created
    /// when the control loads or on UpdateRegions, and join the region manager set (through
    /// SetRegionManager) on the nearest ancestor.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        public static readonly DependencyProperty RegionManagerProperty = DependencyProperty.RegisterAttached(
            "RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(null));

        private readonly IRegionViewRegistry _regionViewRegistry;

        public RegionManager(IRegionViewRegistry regionViewRegistry)
        {
            _regionViewRegistry = regionViewRegistry;
            Regions = new RegionCollection(this);
        }

        /// <summary>
        /// Raised by UpdateRegions; pending region creations and registrations retry on it.
        /// </summary>
        internal static event EventHandler UpdatingRegions;

        public IRegionCollection Regions { get; }

        public static string GetRegionName(DependencyObject target) => (string)target.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject target, string value) => target.SetValue(RegionNameProperty, value);

        public static IRegionManager GetRegionManager(DependencyObject target) => (IRegionManager)target.GetValue(RegionManagerProperty);

        public static void SetRegionManager(DependencyObject target, IRegionManager value) => target.SetValue(RegionManagerProperty, value);

        public static void UpdateRegions() => UpdatingRegions?.Invoke(null, EventArgs.Empty);

        /// <summary>
        /// Views registered before the region exists are added when it is created; later ones are
        /// added to an existing region at once.
        /// </summary>
        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            _regionViewRegistry.RegisterViewWithRegion(regionName, viewType);
            return this;
        }

        private static void OnRegionNameChanged(DependencyObject target, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
                return;

            var creation = ContainerLocator.Container.Resolve<DelayedRegionCreationBehavior>();
            creation.TargetElement = target;
            creation.Attach();
        }

        private sealed class RegionCollection : IRegionCollection
        {
            private readonly RegionManager _owner;
            private readonly Dictionary<string, IRegion> _regions = new Dictionary<string, IRegion>();

            public RegionCollection(RegionManager owner) => _owner = owner;

            public IRegion this[string regionName] =>
                _regions.TryGetValue(regionName, out var region)
                    ? region
                    : throw new KeyNotFoundException($"No region named '{regionName}'");

            public void Add(IRegion region)
            {
                if (_regions.ContainsKey(region.Name))
                    throw new ArgumentException($"A region named '{region.Name}' is already registered");
                _regions.Add(region.Name, region);
                region.RegionManager = _owner;
            }

            public bool Remove(string regionName)
            {
                if (!_regions.TryGetValue(regionName, out var region))
                    return false;
                _regions.Remove(regionName);
                region.RegionManager = null;
                return true;
            }

            public IEnumerator<IRegion> GetEnumerator() => _regions.Values.ToList().GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }

    public sealed class ViewRegisteredEventArgs : EventArgs
    {
        public ViewRegisteredEventArgs(string regionName, Func<object> getView)
        {
            RegionName = regionName;
            GetView = getView;
        }

        public string RegionName { get; }

        public Func<object> GetView { get; }
    }

    public interface IRegionViewRegistry
    {
        event EventHandler<ViewRegisteredEventArgs> ContentRegistered;

        IEnumerable<object> GetContents(string regionName);

        void RegisterViewWithRegion(string regionName, Type viewType);
    }

    /// <summary>
    /// View types per region name; each view is built through the container when a region asks.
    /// </summary>
    public class RegionViewRegistry : IRegionViewRegistry
    {
        private readonly IContainerExtension _container;
        private readonly List<(string RegionName, Type ViewType)> _registrations = new List<(string, Type)>();

        public RegionViewRegistry(IContainerExtension container)
        {
            _container = container;
        }

        public event EventHandler<ViewRegisteredEventArgs> ContentRegistered;

        public IEnumerable<object> GetContents(string regionName) =>
            _registrations.Where(r => r.RegionName == regionName).ToList().Select(r => _container.Resolve(r.ViewType));

        public void RegisterViewWithRegion(string regionName, Type viewType)
        {
            _registrations.Add((regionName, viewType));
            ContentRegistered?.Invoke(this, new ViewRegisteredEventArgs(regionName, () => _container.Resolve(viewType)));
        }
    }

    /// <summary>
    /// Registered by the main window's bootstrapper; no view navigates a region by address.
    /// </summary>
    public interface IRegionNavigationContentLoader
    {
    }

    public class RegionNavigationContentLoader : IRegionNavigationContentLoader
    {
    }

    public interface IRegionNavigationService
    {
    }

    public class RegionNavigationService : IRegionNavigationService
    {
    }
}
