/*
 * Builds view models for primary and secondary category models and chooses each one's default
 * page. A page registered through Register takes precedence. A primary category with no
 * registration falls back to a tiles view model built from it. An unregistered secondary category
 * makes Create throw. The page is looked up on every Create call, so a registration only affects
 * view models created after it.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using static System.Reactive.Linq.Observable;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Categories
{
    internal sealed class CategoryViewModelFactory : ICategoryViewModelFactory, ICategoryDefaultPageRegistry
    {
        private readonly IFactory<ICategoryModel, Foundation.IViewModel, ICategoryViewModel> _categoryFactory;
        private readonly IFactory<ISecondaryCategoryModel, Foundation.IViewModel, ISecondaryCategoryViewModel> _secondaryCategoryFactory;
        private readonly IFactory<ICategory, ITilesViewModel> _tilesFactory;

        /// <summary>
        /// Keys are the category objects themselves, compared with the dictionary's default
        /// equality. Primary and secondary categories share this one map. Registering the same
        /// category again replaces the earlier page factory.
        /// </summary>
        private readonly IDictionary<object, Func<Foundation.IViewModel>> _defaultPageMap = new Dictionary<object, Func<Foundation.IViewModel>>();

        public CategoryViewModelFactory(
            IFactory<ICategoryModel, Foundation.IViewModel, ICategoryViewModel> categoryFactory,
            IFactory<ISecondaryCategoryModel, Foundation.IViewModel, ISecondaryCategoryViewModel> secondaryCategoryFactory,
            IFactory<ICategory, ITilesViewModel> tilesFactory)
        {
            _categoryFactory = categoryFactory;
            _secondaryCategoryFactory = secondaryCategoryFactory;
            _tilesFactory = tilesFactory;
        }

        public void Register(ICategory category, Func<Foundation.IViewModel> defaultPage)
        {
            _defaultPageMap[category] = defaultPage;
        }

        public void Register(ISecondaryCategory category, Func<Foundation.IViewModel> defaultPage)
        {
            _defaultPageMap[category] = defaultPage;
        }

        /// <summary>
        /// The key lookup works because CategoryBuilder's categories implement both the public and
        /// the model interface, so an object registered as ICategory is found again as
        /// ICategoryModel.
        /// </summary>
        public ICategoryViewModel Create(ICategoryModel category) => _categoryFactory.Create(category, GetDefaultPage(category));

        public ISecondaryCategoryViewModel Create(ISecondaryCategoryModel category) => _secondaryCategoryFactory.Create(category, GetDefaultPage(category));

        private Foundation.IViewModel GetDefaultPage(object category)
        {
            if (_defaultPageMap.TryGetValue(category, out var factory))
            {
                // The delegate runs once per Create, so each view model gets whatever page that
                // call returns.
                return factory();
            }

            // Only primary categories have a fallback page; secondary ones fall through to the
            // exception.
            if (category is ICategory primaryCategory)
            {
                return _tilesFactory.Create(primaryCategory);
            }

            throw new InvalidOperationException($"No page registered for category `{category}`.");
        }
    }
}
