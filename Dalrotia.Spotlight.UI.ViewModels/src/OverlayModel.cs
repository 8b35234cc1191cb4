/*
 * Holds a single shown or hidden flag as an updateable reactive property that starts as false;
 * Show and Hide push true or false so observers of IsShown can react.
 */
namespace Dalrotia.Spotlight.UI.ViewModels
{
    using Core.Reactive;
    using Core.Ui.Reactive;
    using DryIocAttributes;

    [ExportEx(typeof(IOverlayModel))]
    internal sealed class OverlayModel : IOverlayModel
    {
        private readonly IUpdateableReactiveProperty<bool> _isShown;

        public OverlayModel()
        {
            _isShown = ReactiveProperty.CreateUpdateable(false);
        }

        public IReactiveProperty<bool> IsShown => _isShown;

        public void Show()
        {
            _isShown.Update(true);
        }

        public void Hide()
        {
            _isShown.Update(false);
        }
    }
}
