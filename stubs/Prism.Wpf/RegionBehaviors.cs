// Replaces Prism.Wpf's region behaviors (Prism.Regions, Prism.Regions.Behaviors): the behavior factory and the default behaviors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Prism.Common;
using Prism.Ioc;

namespace Prism.Regions
{
    public interface IRegionBehavior
    {
        IRegion Region { get; set; }

        void Attach();
    }

    /// <summary>
    /// A behavior that also needs the control the region lives on.
    /// </summary>
    public interface IHostAwareRegionBehavior : IRegionBehavior
    {
        DependencyObject HostControl { get; set; }
    }

    public abstract class RegionBehavior : IRegionBehavior
    {
        public IRegion Region { get; set; }

        public void Attach() => OnAttach();

        protected abstract void OnAttach();
    }

    /// <summary>
    /// A region's behaviors by key; adding one attaches it to the region.
    /// </summary>
    public sealed class RegionBehaviorCollection : IEnumerable<KeyValuePair<string, IRegionBehavior>>
    {
        private readonly IRegion _region;
        private readonly Dictionary<string, IRegionBehavior> _behaviors = new Dictionary<string, IRegionBehavior>();

        public RegionBehaviorCollection(IRegion region) => _region = region;

        public bool ContainsKey(string key) => _behaviors.ContainsKey(key);

        public void Add(string key, IRegionBehavior behavior)
        {
            _behaviors.Add(key, behavior);
            behavior.Region = _region;
            behavior.Attach();
        }

        public IEnumerator<KeyValuePair<string, IRegionBehavior>> GetEnumerator() => _behaviors.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// The behavior types every new region gets, by key; instances are built through the container.
    /// </summary>
    public interface IRegionBehaviorFactory : IEnumerable<string>
    {
        void AddIfMissing(string behaviorKey, Type behaviorType);

        IRegionBehavior CreateFromKey(string key);
    }

    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
        private readonly IContainerExtension _container;
        private readonly Dictionary<string, Type> _registeredBehaviors = new Dictionary<string, Type>();

        public RegionBehaviorFactory(IContainerExtension container)
        {
            _container = container;
        }

        public void AddIfMissing(string behaviorKey, Type behaviorType)
        {
            if (!typeof(IRegionBehavior).IsAssignableFrom(behaviorType))
                throw new ArgumentException($"{behaviorType} is not a region behavior", nameof(behaviorType));
            if (!_registeredBehaviors.ContainsKey(behaviorKey))
                _registeredBehaviors.Add(behaviorKey, behaviorType);
        }

        public IRegionBehavior CreateFromKey(string key) => (IRegionBehavior)_container.Resolve(_registeredBehaviors[key]);

        public IEnumerator<string> GetEnumerator() => _registeredBehaviors.Keys.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Prism.Regions.Behaviors
{
    /// <summary>
    /// Set on a control by RegionManager.RegionName: creates the control's region through its
    /// adapter once the control has loaded or UpdateRegions is called, whichever comes first.
    /// </summary>
    public class DelayedRegionCreationBehavior
    {
        private readonly RegionAdapterMappings _regionAdapterMappings;
        private bool _created;

        public DelayedRegionCreationBehavior(RegionAdapterMappings regionAdapterMappings)
        {
            _regionAdapterMappings = regionAdapterMappings;
        }

        public DependencyObject TargetElement { get; set; }

        public void Attach()
        {
            RegionManager.UpdatingRegions += OnUpdatingRegions;
            if (TargetElement is FrameworkElement element)
                element.Loaded += OnLoaded;
        }

        private void OnUpdatingRegions(object sender, EventArgs e) => TryCreateRegion();

        private void OnLoaded(object sender, RoutedEventArgs e) => TryCreateRegion();

        private void TryCreateRegion()
        {
            if (_created)
                return;
            _created = true;

            RegionManager.UpdatingRegions -= OnUpdatingRegions;
            if (TargetElement is FrameworkElement element)
                element.Loaded -= OnLoaded;

            _regionAdapterMappings.GetMapping(TargetElement.GetType())
                                  .Initialize(TargetElement, RegionManager.GetRegionName(TargetElement));
        }
    }

    /// <summary>
    /// Adds the views registered for the region's name: those registered before it existed at
    /// once, later ones as they are registered.
    /// </summary>
    public class AutoPopulateRegionBehavior : RegionBehavior
    {
        public const string BehaviorKey = "AutoPopulate";

        private readonly IRegionViewRegistry _regionViewRegistry;

        public AutoPopulateRegionBehavior(IRegionViewRegistry regionViewRegistry)
        {
            _regionViewRegistry = regionViewRegistry;
        }

        protected override void OnAttach()
        {
            if (string.IsNullOrEmpty(Region.Name))
                return;

            foreach (var view in _regionViewRegistry.GetContents(Region.Name))
                AddView(view);

            _regionViewRegistry.ContentRegistered += (s, e) =>
            {
                if (e.RegionName == Region.Name)
                    AddView(e.GetView());
            };
        }

        private void AddView(object view)
        {
            if (!Region.Views.Contains(view))
                Region.Add(view);
        }
    }

    /// <summary>
    /// Registers the region with the region manager of the nearest ancestor of its control that
    /// has one; retried on UpdateRegions, so a control placed under a manager later joins it then.
    /// </summary>
    public class RegionManagerRegistrationBehavior : RegionBehavior, IHostAwareRegionBehavior
    {
        public const string BehaviorKey = "RegionManagerRegistration";

        private IRegionManager _attachedRegionManager;

        public DependencyObject HostControl { get; set; }

        protected override void OnAttach()
        {
            RegionManager.UpdatingRegions += (s, e) => TryRegister();
            TryRegister();
        }

        private void TryRegister()
        {
            var regionManager = FindRegionManager(HostControl);
            if (regionManager == _attachedRegionManager)
                return;

            _attachedRegionManager?.Regions.Remove(Region.Name);
            regionManager?.Regions.Add(Region);
            _attachedRegionManager = regionManager;
        }

        private static IRegionManager FindRegionManager(DependencyObject element)
        {
            for (var current = element; current != null; current = LogicalTreeHelper.GetParent(current) ?? VisualParent(current))
            {
                var regionManager = RegionManager.GetRegionManager(current);
                if (regionManager != null)
                    return regionManager;
            }

            return null;
        }

        private static DependencyObject VisualParent(DependencyObject element) =>
            element is Visual || element is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(element) : null;
    }

    /// <summary>
    /// Sets IsActive on views (and their view models) that implement IActiveAware as they are
    /// activated and deactivated.
    /// </summary>
    public class RegionActiveAwareBehavior : RegionBehavior
    {
        public const string BehaviorKey = "ActiveAware";

        protected override void OnAttach()
        {
            ((INotifyCollectionChanged)Region.ActiveViews).CollectionChanged += (s, e) =>
            {
                SetIsActive(e.NewItems, true);
                SetIsActive(e.OldItems, false);
            };
        }

        private static void SetIsActive(IList views, bool isActive)
        {
            if (views == null)
                return;
            foreach (var view in views)
                MvvmHelpers.ViewAndViewModelAction<IActiveAware>(view, activeAware => activeAware.IsActive = isActive);
        }
    }

    /// <summary>
    /// The default behaviors below stand under their keys only: no view here sets a region
    /// context, a member lifetime or ClearChildViews, so they have nothing to act on.
    /// </summary>
    public class SyncRegionContextWithHostBehavior : RegionBehavior
    {
        public const string BehaviorKey = "SyncRegionContextWithHost";

        protected override void OnAttach()
        {
        }
    }

    public class BindRegionContextToDependencyObjectBehavior : RegionBehavior
    {
        public const string BehaviorKey = "ContextToDependencyObject";

        protected override void OnAttach()
        {
        }
    }

    public class RegionMemberLifetimeBehavior : RegionBehavior
    {
        public const string BehaviorKey = "RegionMemberLifetime";

        protected override void OnAttach()
        {
        }
    }

    public class ClearChildViewsRegionBehavior : RegionBehavior
    {
        public const string BehaviorKey = "ClearChildViews";

        protected override void OnAttach()
        {
        }
    }
}
