/*
 * Internal contract for an overlay that exposes a single view model as its content.
 */
namespace Dalrotia.Spotlight.Core.Ui.Shell
{
    using Dalrotia.Spotlight.Core.Ui.Foundation;

    internal interface IOverlayViewModel
    {
        IViewModel Content { get; }
    }
}
