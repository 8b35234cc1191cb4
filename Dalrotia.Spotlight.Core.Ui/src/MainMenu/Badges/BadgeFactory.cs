/*
 * Expands a CategoryBadge flags value into one badge view model for each set flag, skipping None.
 */
using Dalrotia.Spotlight.Core.Enums;
using Dalrotia.Spotlight.Core.Foundation;

using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Badges
{
    internal sealed class BadgeFactory : IBadgeFactory
    {
        private readonly IFactory<CategoryBadge, IBadgeViewModel> _innerFactory;

        public BadgeFactory(IFactory<CategoryBadge, IBadgeViewModel> innerFactory) => _innerFactory = innerFactory;

        /// <summary>
        /// For a value with two flags set, two view models are created in enum order; ToList builds
        /// them once, so enumerating the result again creates no new instances.
        /// </summary>
        public IEnumerable<IBadgeViewModel> Create(CategoryBadge badge) =>
            (from x in EnumValues.GetAll<CategoryBadge>().Except(CategoryBadge.None)
            where badge.HasFlag(x)
            select _innerFactory.Create(x)).ToList();
    }
}
