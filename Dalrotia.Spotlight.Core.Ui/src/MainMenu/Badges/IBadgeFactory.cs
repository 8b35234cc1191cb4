/*
 * Turns a badge flag value into the badge view models shown for it.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Badges
{
    internal interface IBadgeFactory
    {
        IEnumerable<IBadgeViewModel> Create(CategoryBadge badge);
    }
}
