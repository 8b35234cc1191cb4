/*
 * Holds the registered settings pages as a tree linked by ParentKey and tracks the selected page.
 * PageTree groups pages by parent into sets sorted by Order, rejects cycles, then rebuilds itself
 * from only the visible pages that lead to a leaf, so hidden pages, their branches, branches with
 * no visible leaf and pages unreachable from the top level all drop out. The container selects
 * "General" on construction and checks that a page was selected. SelectPage resolves any key to
 * its first leaf in tree order, and SelectedPageChanged fires on each change and also when a
 * handler is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.Settings
{
    [ExportEx(typeof(ISettingsPagesInfoContainer))]
    public class SettingsPageInfoContainer : ISettingsPagesInfoContainer
    {
        /// <summary>
        /// The tree also serves as the comparer for its own sorted child sets.
        /// </summary>
        private class PageTree : IComparer<ISettingsPageInfo>
        {
            /// <summary>
            /// Maps a parent key, with "" for the top level, to that parent's children sorted by
            /// Order.
            /// </summary>
            private IReadOnlyDictionary<string, SortedSet<ISettingsPageInfo>> _children;
            private IDictionary<string, ISettingsPageInfo> _allPages;

            public PageTree(ICollection<ISettingsPageInfo> pages)
            {
                PopulateTree(pages);

                // Cycles are checked against the first, unfiltered tree, before pruning.
                pages.ForEach(page => CheckCircularReferences(new Stack<string>(), page));

                // It's done twice because some page depends on other pages that may dependent on first batch of pages
                var visiblePages = GetSubPages(string.Empty).SelectMany(EnumerateVisibleSubPages).ToArray();
                // After this rebuild, _allPages holds only kept pages, so GetByKey on a hidden or
                // pruned key finds nothing.
                PopulateTree(visiblePages);
            }

            /// <summary>
            /// Depth-first and pre-order: each parent precedes its children, and siblings follow
            /// their Order.
            /// </summary>
            public IEnumerable<ISettingsPageInfo> AllPages => GetSubPages(string.Empty).SelectMany(EnumerateSubPages);

            public Maybe<ISettingsPageInfo> GetByKey(string key) =>
                _allPages.GetValueOrNone(key);

            public IEnumerable<ISettingsPageInfo> GetSubPages(string parentKey)
            {
                // A null parent key means the top level; an unknown key yields an empty sequence.
                var result = _children.GetValueOrDefault(parentKey ?? string.Empty);
                return result ?? Enumerable.Empty<ISettingsPageInfo>();
            }

            public IEnumerable<ISettingsPageInfo> EnumerateSubPages(ISettingsPageInfo page)
            {
                yield return page;
                foreach (var subPage in GetSubPages(page.Key).SelectMany(EnumerateSubPages))
                    yield return subPage;
            }

            /// <summary>
            /// SortedSet treats a comparison of 0 as a duplicate and would silently drop one
            /// sibling, so equal Order values throw instead; Order 1 against 2 returns -1.
            /// </summary>
            public int Compare(ISettingsPageInfo x, ISettingsPageInfo y)
            {
                if (object.Equals(x?.Order, y?.Order) == false)
                    return Comparer<float?>.Default.Compare(x?.Order, y?.Order);

                throw new InvalidOperationException($"Same order found for {x?.Key} and {y?.Key} settings, which are on the same hierarchy level");
            }

            private void PopulateTree(ICollection<ISettingsPageInfo> pages)
            {
                _children = pages
                    .GroupBy(page => page.ParentKey ?? string.Empty)
                    .ToDictionary(group => group.Key, group => new SortedSet<ISettingsPageInfo>(group, this));

                // ToDictionary throws if two pages share a Key.
                _allPages = pages.ToDictionary(page => page.Key);
            }

            private IEnumerable<ISettingsPageInfo> EnumerateVisibleSubPages(ISettingsPageInfo page)
            {
                // An invisible page hides its whole subtree.
                if (page.IsVisible == false)
                    yield break;

                var subPages = GetSubPages(page.Key);
                if (subPages.Any() == false)
                    yield return page; // If page has no subpages then it represents an actual page in the UI

                // The parent is emitted just before its first kept descendant; for visible A with
                // children B (hidden) and C (visible leaf), the result is A, C, and if C is hidden
                // too, A is dropped.
                bool isParentReturned = false;
                foreach (var subPage in subPages.SelectMany(EnumerateVisibleSubPages))
                {
                    if (isParentReturned == false)
                    {
                        yield return page;
                        isParentReturned = true;
                    }
                    yield return subPage;
                }
            }

            /// <summary>
            /// The stack holds keys on the current path, with the most recent on top; the path A,
            /// B, A throws "A &lt;- B &lt;- A", and this check is also what stops the recursion on
            /// a cycle.
            /// </summary>
            private void CheckCircularReferences(Stack<string> stack, ISettingsPageInfo page)
            {
                if(stack.Contains(page.Key))
                    throw new InvalidOperationException($"Settings page circular reference found:  {page.Key} <- {string.Join(" <- ", stack)}");

                stack.Push(page.Key);
                foreach (var subPage in GetSubPages(page.Key))
                    CheckCircularReferences(stack, subPage);
                stack.Pop();
            }
        }

        public SettingsPageInfoContainer(IEnumerable<ISettingsPageInfo> pages)
        {
            // The pages are copied to an array once, because PageTree enumerates them several
            // times.
            _pageTree = new PageTree(Guard.NotNull(pages, nameof(pages)).ToArray());
            SelectPage("General");
            Guard.NotNull(SelectedPage, nameof(SelectedPage));
        }

        private readonly PageTree _pageTree;

        private ISettingsPageInfo _selectedPage;
        public IEnumerable<ISettingsPageInfo> AllPages => _pageTree.AllPages;
        public ISettingsPageInfo SelectedPage
        {
            get => _selectedPage;
            private set
            {
                // The check is by reference, so reselecting the current page raises no event.
                if (_selectedPage == value) return;
                _selectedPage = value;
                FireSettingsPageChanged();
            }
        }

        public IEnumerable<ISettingsPageInfo> GetSubPages(string parentKey = null) => _pageTree.GetSubPages(parentKey);

        public void SelectPage(string key)
        {
            // An unknown key leaves the selection unchanged; otherwise the first leaf in pre-order
            // is chosen, and First always finds one, because every page kept in the pruned tree is
            // a leaf or has a kept leaf below it.
            _pageTree.GetByKey(key)
                .Select(_pageTree.EnumerateSubPages) // Get the selected page and  pick the first sub-page with no sub-pages of its own 
                .Select(pages => pages.First(page => _pageTree.GetSubPages(page.Key).Any() == false))
                .MatchSome(page => SelectedPage = page); // Select an existing page that represents the selection
        }

        private EventHandler _selectedPageEvent;
        public event EventHandler SelectedPageChanged
        {
            // Adding a handler fires the event at once, to every subscriber including earlier
            // ones, so a new subscriber learns the current selection.
            add { _selectedPageEvent += value; FireSettingsPageChanged(); }
            remove { _selectedPageEvent -= value; }
        }

        private void FireSettingsPageChanged() => _selectedPageEvent?.Invoke(this, null);
    }
}
