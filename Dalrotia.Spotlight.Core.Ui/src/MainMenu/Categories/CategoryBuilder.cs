/*
 * Collects a name, a relative order and badge flags through chained calls and turns them into
 * either a primary or a secondary category. One builder instance serves both builder interfaces.
 * Secondary() returns the same object, so values set before or after it also reach the explicit
 * ISecondaryCategoryBuilder.Build. A primary category also owns two updateable reactive
 * properties: a notification flag starting at false and a progress value starting at 0.
 * CategoryViewModel subscribes to both, and Dispose releases them. A secondary category carries
 * only the three fixed values.
 */
using System;
using System.Reactive.Concurrency;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Badges;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.Core.Ui.Reactive;
using Dalrotia.Spotlight.Core.Ui.Resources;
using static System.Reactive.Linq.Observable;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Categories
{
    internal sealed class CategoryBuilder : ICategoryBuilder, ISecondaryCategoryBuilder
    {
        private string _name;
        private int _relativeOrder;
        /// <summary>
        /// Badge flags are OR-ed in, so calling WithNewBadge and then WithBetaBadge yields New |
        /// Beta; nothing here ever clears a flag.
        /// </summary>
        private CategoryBadge _badge;

        public ICategoryBuilder WithName(string name)
        {
            _name = name;
            return this;
        }

        public ICategoryBuilder WithRelativeOrder(int relativeOrder)
        {
            _relativeOrder = relativeOrder;
            return this;
        }

        public ICategoryBuilder WithNewBadge()
        {
            _badge |= CategoryBadge.New;
            return this;
        }

        public ICategoryBuilder WithBetaBadge()
        {
            _badge |= CategoryBadge.Beta;
            return this;
        }

        /// <summary>
        /// Each call creates a new category from the current field values. No value is checked, so
        /// a builder that never got WithName yields a category whose Name is null.
        /// </summary>
        public ICategory Build() => new Category(_name, _relativeOrder, _badge);

        /// <summary>
        /// This is the same instance seen through ISecondaryCategoryBuilder, whose Build is
        /// implemented explicitly and creates a SecondaryCategory instead.
        /// </summary>
        public ISecondaryCategoryBuilder Secondary()
        {
            return this;
        }

        ISecondaryCategory ISecondaryCategoryBuilder.Build() => new SecondaryCategory(_name, _relativeOrder, _badge);

        /// <summary>
        /// This class implements both the public ICategory and the internal ICategoryModel.
        /// MainMenuModel.Add casts from one to the other, and the factory's default-page lookup
        /// needs both to be the same object.
        /// </summary>
        private sealed class Category : ICategory, ICategoryModel
        {
            private readonly IUpdateableReactiveProperty<bool> _isNotificationOnProperty;
            private readonly IUpdateableReactiveProperty<int> _progressProperty;

            public Category(string name, int relativeOrder, CategoryBadge section)
            {
                Name = name;
                Badge = section;
                RelativeOrder = relativeOrder;

                _isNotificationOnProperty = ReactiveProperty.CreateUpdateable(false);
                _progressProperty = ReactiveProperty.CreateUpdateable(0);
            }

            public string Name { get; }

            public CategoryBadge Badge { get; }

            public int RelativeOrder { get; }

            public IReactiveProperty<bool> IsNotificationOnProperty => _isNotificationOnProperty;

            public IReactiveProperty<int> ProgressProperty => _progressProperty;

            public void ShowNotification()
            {
                _isNotificationOnProperty.Update(true);
            }

            public void HideNotification()
            {
                _isNotificationOnProperty.Update(false);
            }

            public void ReportProgress(Progress progress)
            {
                // The Progress value is stored as an int. CategoryViewModel counts any value above
                // zero as a running background task.
                _progressProperty.Update((int)progress);
            }

            /// <summary>
            /// Releases both reactive properties that CategoryViewModel subscribes to.
            /// </summary>
            public void Dispose()
            {
                _isNotificationOnProperty.Dispose();
                _progressProperty.Dispose();
            }

            /// <summary>
            /// The suffix shows up in the factory's "No page registered" message and tells primary
            /// and secondary categories apart.
            /// </summary>
            public override string ToString() => Name + " (Primary)";
        }

        private sealed class SecondaryCategory : ISecondaryCategory, ISecondaryCategoryModel
        {
            public SecondaryCategory(string name, int relativeOrder, CategoryBadge section)
            {
                Name = name;
                Badge = section;
                RelativeOrder = relativeOrder;
            }

            public string Name { get; }

            public CategoryBadge Badge { get; }

            public int RelativeOrder { get; }

            public override string ToString() => Name + " (Secondary)";
        }
    }
}
