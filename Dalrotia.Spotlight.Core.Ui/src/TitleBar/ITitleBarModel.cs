/*
 * Holds the title bar's action flags as a reactive property, with SetActions for assigning a new
 * set of flags.
 */
namespace Dalrotia.Spotlight.Core.Ui.TitleBar
{
    using Dalrotia.Spotlight.Core.Reactive;

    public interface ITitleBarModel
    {
        IReactiveProperty<TitleBarActions> ActionsProperty { get; }

        void SetActions(TitleBarActions actions);
    }
}
