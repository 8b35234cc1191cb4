/*
 * Exposes reactive visibility flags for an item and its badge, plus whether the item can be
 * selected.
 */
using Dalrotia.Spotlight.Core.Reactive;

namespace Dalrotia.Spotlight.UI.Common.Interfaces
{
    public interface IRuntimePropertyProvider
    {
        IReactiveProperty<bool> IsItemVisible { get; }
        IReactiveProperty<bool> IsBadgeVisible { get; }
        bool IsSelectable();
    }
}
