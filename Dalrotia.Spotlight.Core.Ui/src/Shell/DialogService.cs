/*
 * Holds one current dialog view model: Show replaces it, Close sets it to null, and subscribers
 * such as the overlay receive each change. A second Show replaces the first dialog rather than
 * stacking it.
 */
namespace Dalrotia.Spotlight.Core.Ui.Shell
{
    using System;
    using Foundation;
    using Reactive;

    internal sealed class DialogService : IDialogService, IOverlayContentSource
    {
        private readonly Core.Reactive.IUpdateableReactiveProperty<IViewModel> _currentDialogProperty = ReactiveProperty.CreateUpdateable<IViewModel>();

        public void Show(IViewModel viewModel)
        {
            _currentDialogProperty.Update(viewModel);
        }

        public void Close()
        {
            _currentDialogProperty.Update(null);
        }

        public IDisposable Subscribe(IObserver<IViewModel> observer)
        {
            return _currentDialogProperty.Subscribe(observer);
        }
    }
}
