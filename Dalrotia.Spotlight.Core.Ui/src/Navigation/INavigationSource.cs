/*
 * Exposes the current transition, a page plus its animation, as a reactive property.
 */
using Dalrotia.Spotlight.Core.Reactive;

namespace Dalrotia.Spotlight.Core.Ui.Navigation
{
    internal interface INavigationSource
    {
        IReactiveProperty<ITransition> Transitions { get; }
    }
}
