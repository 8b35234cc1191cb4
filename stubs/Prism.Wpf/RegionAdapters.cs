// Replaces Prism.Wpf's region adapters (Prism.Regions): the adapter mappings and the ContentControl, ItemsControl and Selector adapters.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Prism.Regions.Behaviors;

namespace Prism.Regions
{
    public interface IRegionAdapter
    {
        IRegion Initialize(object regionTarget, string regionName);
    }

    /// <summary>
    /// Creates the region for a control, ties the control to it, and attaches the default region
    /// behaviors (host-aware ones learn the control).
    /// </summary>
    public abstract class RegionAdapterBase<T> : IRegionAdapter where T : class
    {
        protected RegionAdapterBase(IRegionBehaviorFactory regionBehaviorFactory)
        {
            RegionBehaviorFactory = regionBehaviorFactory;
        }

        protected IRegionBehaviorFactory RegionBehaviorFactory { get; }

        public IRegion Initialize(T regionTarget, string regionName)
        {
            var region = CreateRegion();
            region.Name = regionName;
            Adapt(region, regionTarget);

            foreach (var key in RegionBehaviorFactory)
            {
                if (region.Behaviors.ContainsKey(key))
                    continue;
                var behavior = RegionBehaviorFactory.CreateFromKey(key);
                if (behavior is IHostAwareRegionBehavior hostAware)
                    hostAware.HostControl = regionTarget as DependencyObject;
                region.Behaviors.Add(key, behavior);
            }

            return region;
        }

        IRegion IRegionAdapter.Initialize(object regionTarget, string regionName) =>
            Initialize((T)regionTarget, regionName);

        protected abstract void Adapt(IRegion region, T regionTarget);

        protected abstract IRegion CreateRegion();
    }

    /// <summary>
    /// Adapters by control type; a control without its own mapping uses its nearest base type's.
    /// </summary>
    public class RegionAdapterMappings
    {
        private readonly Dictionary<Type, IRegionAdapter> _mappings = new Dictionary<Type, IRegionAdapter>();

        public void RegisterMapping(Type controlType, IRegionAdapter adapter)
        {
            if (_mappings.ContainsKey(controlType))
                throw new InvalidOperationException($"{controlType} already has a region adapter");
            _mappings.Add(controlType, adapter);
        }

        public IRegionAdapter GetMapping(Type controlType)
        {
            for (var type = controlType; type != null; type = type.BaseType)
            {
                if (_mappings.TryGetValue(type, out var adapter))
                    return adapter;
            }

            throw new KeyNotFoundException($"No region adapter for {controlType}");
        }
    }

    /// <summary>
    /// The control shows the region's active view; a view added while none is active becomes
    /// active.
    /// </summary>
    public class ContentControlRegionAdapter : RegionAdapterBase<ContentControl>
    {
        public ContentControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory)
            : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, ContentControl regionTarget)
        {
            ((System.Collections.Specialized.INotifyCollectionChanged)region.ActiveViews).CollectionChanged +=
                (s, e) => regionTarget.Content = region.ActiveViews.FirstOrDefault();

            ((System.Collections.Specialized.INotifyCollectionChanged)region.Views).CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null && region.ActiveViews.Count == 0)
                    region.Activate(e.NewItems[0]);
            };
        }

        protected override IRegion CreateRegion() => new SingleActiveRegion();
    }

    /// <summary>
    /// The control lists every view of the region; items it already had move into the region.
    /// </summary>
    public class ItemsControlRegionAdapter : RegionAdapterBase<ItemsControl>
    {
        public ItemsControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory)
            : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, ItemsControl regionTarget)
        {
            var existing = regionTarget.Items.Cast<object>().ToList();
            regionTarget.Items.Clear();
            foreach (var item in existing)
                region.Add(item);

            regionTarget.ItemsSource = region.Views;
        }

        protected override IRegion CreateRegion() => new AllActiveRegion();
    }

    /// <summary>
    /// The control lists the views; the selected item is the active view, both ways.
    /// </summary>
    public class SelectorRegionAdapter : RegionAdapterBase<Selector>
    {
        public SelectorRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory)
            : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, Selector regionTarget)
        {
            regionTarget.ItemsSource = region.Views;

            regionTarget.SelectionChanged += (s, e) =>
            {
                if (e.OriginalSource != regionTarget)
                    return;
                foreach (var item in e.AddedItems)
                    region.Activate(item);
            };

            ((System.Collections.Specialized.INotifyCollectionChanged)region.ActiveViews).CollectionChanged +=
                (s, e) => regionTarget.SelectedItem = region.ActiveViews.FirstOrDefault();
        }

        protected override IRegion CreateRegion() => new SingleActiveRegion();
    }
}
