/*
 * Models one node in a tree of optimizer result categories, with a three-state check box, totals
 * and translated texts. Checking a node pushes the value down through UpdateChildren. Each change
 * then calls Parent.UpdateChecked, which works out the parent's state as true, null (mixed) or
 * false. The _groupUpdate and _isUpdatingChecked flags keep these downward and upward passes from
 * feeding back into each other. Only leaf nodes write their checked state to the result items
 * service. Setting TotalItems or TotalSize re-sums the parent's total, so totals climb to the
 * root.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Args;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.Styles.Converter;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.CollectionItems
{
    /// <summary>
    /// Chooses how GetAmountText formats a category. Size formats TotalSize with FileSizeConverter,
    /// while Number and Apps both show TotalItems.
    /// </summary>
    public enum AmountUnit
    {
        Size,
        Number,
        Apps,
    }

    /// <summary>
    /// Any value other than Undefined is built into the ids "OptimizerConfirmSelect{value}" and
    /// "OptimizerConfirmSelect{value}Description". Undefined gives null for both ids.
    /// </summary>
    public enum CategoryWarning
    {
        Undefined,
        Downloads,
        BrowserJunk,
        BrowserCookies,
        BrowserHistory,
        BrowserAutoComplete
    }

    public class CategoryItem : INotifyPropertyChanged
    {

        #region private variables

        private readonly IResultItemsServiceClient _resultItemsService;

        /// <summary>
        /// True while UpdateChildren assigns children. Each child's SetChecked calls UpdateChecked
        /// on this node, and the flag makes those calls return early instead of working out a state
        /// halfway through the loop.
        /// </summary>
        private bool _groupUpdate;
        /// <summary>
        /// True while UpdateChecked assigns a state derived from the children. SetChecked then
        /// skips UpdateChildren, so a mixed result is not pushed back down and the children are
        /// left as they are.
        /// </summary>
        private bool _isUpdatingChecked;
        /// <summary>
        /// Null is the mixed state: some children are checked or mixed, but not all of them are
        /// checked.
        /// </summary>
        private bool? _isChecked = false;
        private bool _selectionConfirmed;
        private long _totalItems;
        private long _totalSize;

        #endregion
        #region properties

        /// <summary>
        /// Static, so one event is shared by every instance. It is raised with a null sender when a
        /// check needs confirmation, and that check is dropped. Setting SelectionConfirmed to true
        /// and then setting IsChecked again lets the check through.
        /// </summary>
        public static event EventHandler<CheckingUnrecommendedEventArgs> CheckingUnrecommended;

        /// <summary>
        /// While false, SetChecked skips the confirmation test altogether.
        /// </summary>
        public static bool WarnOnCheckingUnrecommended { get; set; }

        public string Title => TranslationManager.Instance.Translate(TitleId);

        /// <summary>
        /// Null when the constructor found no translation key for the description; Warning below
        /// works the same way.
        /// </summary>
        public string Description => DescriptionId == null ? null : TranslationManager.Instance.Translate(DescriptionId);

        public string Warning => WarningId == null ? null : TranslationManager.Instance.Translate(WarningId);

        public string AmountText => GetAmountText();

        public bool? IsChecked
        {
            get { return _isChecked; }
            set { SetChecked(value); }
        }

        public bool SelectionConfirmed
        {
            get { return _selectionConfirmed; }
            set { SetSelectionConfirmed(value); }
        }

        // show warning if needed
        public bool WarningIsVisible => GetWarningIsVisible();

        // required to check in db
        public string CategoryId { get; set; }

        public CategoryWarning CategoryWarning { get; set; }

        // show warning if item clicked is not recommended, i.e. item will be deleted
        public bool IsRecommended { get; set; } = true;

        // indicate deeper view available
        public bool HasDetails { get; set; }

        //show navigation to deeper view only when has details or has sub categories
        public bool ShowNavigationToDeeperView => HasDetails || Items.Any();

        /// <summary>
        /// Child categories. An empty list marks a leaf, and that decides database writes, the sums
        /// for selected totals and how warning visibility is worked out.
        /// </summary>
        public List<CategoryItem> Items { get; set; } = new List<CategoryItem>();

        public long TotalItems
        {
            get { return _totalItems; }
            set { SetTotalItems(value); }
        }

        public long TotalSize
        {
            get { return _totalSize; }
            set { SetTotalSize(value); }
        }

        /// <summary>
        /// Required to update checked state in db when clicked
        /// </summary>
        public static bool UpdateCheckedInDbEnabled { get; set; } = true;

        /// <summary>
        /// Worked out on every read by walking the subtree. This class raises no PropertyChanged
        /// for it.
        /// </summary>
        public long SelectedItems => GetSelectedItems();

        public long SelectedSize => GetSelectedSize();

        public AmountUnit Unit { get; set; }

        public ResultItemType ItemType { get; set; }

        public string TitleId { get; }

        public string DescriptionId { get; set; }

        public string WarningId { get; set; }

        /// <summary>
        /// -1 for a root, 0 for its children, and one more at each level below.
        /// </summary>
        public int HierarchyLevel { get; }

        public int OrderIndex { get; set; }

        /// <summary>
        /// Set only in the constructor. Children put into Items must have been built with this node
        /// as parent, or their checked state and totals won't reach it.
        /// </summary>
        private CategoryItem Parent { get; }

        public event EventHandler CheckedChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region constructor(s)

        /// <summary>
        /// The handler captures this item and is never removed here, so language changes refresh
        /// the translated texts for as long as the TranslationManager holds it.
        /// </summary>
        public CategoryItem()
        {
            TranslationManager.Instance.LanguageChanged += (sender, args) =>
            {
                FirePropertyChanged(nameof(Title));
                FirePropertyChanged(nameof(Description));
                FirePropertyChanged(nameof(Warning));
                FirePropertyChanged(nameof(AmountText));
            };
        }

        /// <summary>
        /// For backend B and category C the title id is "B_C", and "B_C_Descr" and "B_C_Warning"
        /// are tried for the description and warning. The last two are kept only if
        /// TranslationManager knows them. The title id is never checked.
        /// </summary>
        public CategoryItem(IResultItemsServiceClient resultItemsService, string categoryId, ResultItemBackend backend, CategoryWarning warning, CategoryItem parent = null) : this()
        {
            _resultItemsService = resultItemsService;
            this.CategoryWarning = warning;
            Parent = parent;
            HierarchyLevel = Parent == null ? -1 : Parent.HierarchyLevel + 1;
            var descriptionId = string.Format("{0}_{1}_Descr", backend, categoryId);
            var warningId = string.Format("{0}_{1}_Warning", backend, categoryId);
            CategoryId = categoryId;
            TitleId = string.Format("{0}_{1}", backend, categoryId);
            DescriptionId = TranslationManager.Instance.ContainsKey(descriptionId) ? descriptionId : null;
            WarningId = TranslationManager.Instance.ContainsKey(warningId) ? warningId : null;
        }

        #endregion

        #region public functions

        /// <summary>
        /// Returns this node's direct leaf children first, then the leaves of each non-leaf child
        /// in order. For children L1, B(L2), L3 the result is [L1, L3, L2]. The node itself is
        /// never included, so a leaf returns an empty list.
        /// </summary>
        public List<CategoryItem> GetLeaves()
        {
            var result = Items.Where(item => item.Items.Count == 0).ToList();
            foreach (var item in Items.Where(it => it.Items.Count > 0))
            {
                result.AddRange(item.GetLeaves());
            }

            return result;
        }

        /// <summary>
        /// True if any descendant needs confirmation. Otherwise it is true only when this node is
        /// unchecked, not recommended and not yet confirmed. A mixed (null) node is not tested
        /// against its own flags.
        /// </summary>
        public bool IsSelectConfirmationNeeded()
        {
            foreach (var item in Items)
            {
                if (item.IsSelectConfirmationNeeded())
                {
                    return true;
                }
            }
            if (IsChecked == false && IsRecommended == false)
            {
                return !SelectionConfirmed;
            }

            return false;
        }

        /// <summary>
        /// Every descendant's CategoryId must be in indexMap, or the lookup throws
        /// KeyNotFoundException. Each level is then sorted by ascending index, and items sharing an
        /// index may end up in any order.
        /// </summary>
        public void SortChildren(Dictionary<string, int> indexMap)
        {
            foreach (var item in Items)
            {
                item.OrderIndex = indexMap[item.CategoryId];
                if (item.Items.Count > 0)
                {
                    item.SortChildren(indexMap);
                }
            }
            Items.Sort((a, b) => a.OrderIndex - b.OrderIndex);
        }

        #endregion

        #region private functions

        /// <summary>
        /// Leaves return at once. For a parent, each child's setter runs its own UpdateChildren, so
        /// the value reaches the whole subtree.
        /// </summary>
        private void UpdateChildren(bool value)
        {
            if (Items.Count == 0)
            {
                return;
            }
            _groupUpdate = true;

            foreach (var item in Items)
            {
                item.IsChecked = value;
            }
            _groupUpdate = false;
        }

        /// <summary>
        /// With 3 children: 3 checked gives true, 1 checked or 1 null gives null, and 0 checked
        /// with 0 null gives false.
        /// </summary>
        private void UpdateChecked()
        {
            if (_groupUpdate)
            {
                return;
            }
            _isUpdatingChecked = true;
            var checkedItems = Items.Count(item => item.IsChecked == true);
            var nullItems = Items.Count(item => item.IsChecked == null);
            if (checkedItems == Items.Count)
            {
                IsChecked = true;
            }
            else if (checkedItems + nullItems > 0)
            {
                IsChecked = null;
            }
            else
            {
                IsChecked = false;
            }
            _isUpdatingChecked = false;
        }

        /// <summary>
        /// Order matters: confirm, store, persist, notify, push down, let the parent recompute,
        /// then raise CheckedChanged. Only a true value can trigger the confirmation.
        /// </summary>
        private void SetChecked(bool? value)
        {
            if (value == true) //value can be false or null
            {
                if (WarnOnCheckingUnrecommended && IsSelectConfirmationNeeded())
                {
                    CheckingUnrecommended?.Invoke(null, new CheckingUnrecommendedEventArgs()
                    {
                        Item = this,
                        WarningMessageLocId = GetWarningMessage(),
                        WarningDescriptionLocId = GetWarningDescription()
                    });
                    return;
                }

                // The first successful check confirms this node and all its descendants, so
                // checking them again later skips the warning.
                if (!SelectionConfirmed)
                {
                    SelectionConfirmed = true;
                }
            }
            _isChecked = value;

            // update in db
            if (UpdateCheckedInDbEnabled && Items.Any() == false)
            {
                _resultItemsService?.SetCategoriesChecked(new SetCategoriesCheckedArgs() { CategoriesChecked = new List<(string, bool)>() { (CategoryId, value == true) } });
            }

            FirePropertyChanged(nameof(IsChecked));
            // Skipped when the value came from the children. Otherwise a derived null would become
            // false and uncheck every child.
            if (!_isUpdatingChecked)
            {
                UpdateChildren(value == true);
            }
            // Runs after the subtree is settled. The parent's own setter calls its parent in turn,
            // so the recompute chains up to the root.
            Parent?.UpdateChecked();
            FirePropertyChanged(nameof(WarningIsVisible));

            CheckedChanged?.Invoke(this, EventArgs.Empty);
        }

        private void FirePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Applies the flag to the whole subtree, children first.
        /// </summary>
        private void SetSelectionConfirmed(bool value)
        {
            foreach (var item in Items)
            {
                item.SetSelectionConfirmed(value);
            }
            _selectionConfirmed = value;
        }

        private string GetWarningMessage()
        {
            return this.CategoryWarning == CategoryWarning.Undefined ? null : $"OptimizerConfirmSelect{this.CategoryWarning}";
        }

        private string GetWarningDescription()
        {
            return this.CategoryWarning == CategoryWarning.Undefined ? null : $"OptimizerConfirmSelect{this.CategoryWarning}Description";
        }

        /// <summary>
        /// Each set re-sums all siblings into the parent through its setter, and that repeats up to
        /// the root. For example, children of 3 and 5 give 8, and changing the 5 to 7 gives 10. No
        /// PropertyChanged is raised for the totals or AmountText.
        /// </summary>
        private void SetTotalItems(long value)
        {
            _totalItems = value;
            var parent = Parent;
            if (parent != null)
            {
                parent.TotalItems = parent.Items.Sum(item => item.TotalItems);
            }
        }

        /// <summary>
        /// A leaf counts its items unless it is explicitly unchecked, so a null leaf counts here.
        /// GetSelectedSize counts size only for a leaf that is true.
        /// </summary>
        private long GetSelectedItems()
        {
            if(Items.Any())
            {
                return Items.Sum(it => it.SelectedItems);
            }

            return IsChecked == false ? 0 : TotalItems;
        }

        private void SetTotalSize(long value)
        {
            _totalSize = value;
            var parent = Parent;
            if (parent != null)
            {
                parent.TotalSize = parent.Items.Sum(item => item.TotalSize);
            }
        }

        private long GetSelectedSize()
        {
            if (Items.Any())
            {
                return Items.Sum(it => it.SelectedSize);
            }

            return IsChecked == true ? TotalSize : 0;
        }

        /// <summary>
        /// Apps fills {0} of the translated "OptimizerAppUnit" pattern with TotalItems. A Unit
        /// value outside the enum throws ArgumentOutOfRangeException.
        /// </summary>
        private string GetAmountText()
        {
            switch (Unit)
            {
                case AmountUnit.Size:
                    return new FileSizeConverter().Convert(TotalSize, typeof(object), null, System.Globalization.CultureInfo.InvariantCulture)?.ToString();
                case AmountUnit.Number:
                    return TotalItems.ToString();
                case AmountUnit.Apps:
                    return string.Format(TranslationManager.Instance.Translate("OptimizerAppUnit"), TotalItems);
                default:
                    {
                        throw new ArgumentOutOfRangeException($"No text for {Unit} defined");
                    }
            }
        }

        /// <summary>
        /// A parent shows the warning if any leaf below it is not recommended and checked true. A
        /// leaf asked directly also shows it when its state is null, while nested calls pass
        /// fromChildren to require true.
        /// </summary>
        private bool GetWarningIsVisible(bool fromChildren = false)
        {
            if (Items.Count > 0)
            {
                return Items.Any(item => item.GetWarningIsVisible(true));
            }
            if (fromChildren)
            {
                return IsRecommended == false && IsChecked == true;
            }

            return IsRecommended == false && IsChecked != false;
        }
        #endregion
    }
}
