/*
 * One navigation step: the page view model to show and the animation to show it with.
 */
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.Core.Ui.Foundation;

namespace Dalrotia.Spotlight.Core.Ui.Navigation
{
    internal interface ITransition
    {
        IViewModel Page { get; }
        IAnimation Animation { get; }
    }
}
