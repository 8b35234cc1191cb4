/*
 * Turns each update state the model publishes into a modal dialog and passes the user's answer
 * back to the model. Initialize subscribes once to the model's State stream. Each state has a
 * factory delegate that builds a new dialog view model every time that state arrives. Only the
 * UpdateFound and UpdateFailed dialogs pass a close callback: the first leads to InstallUpdate or
 * DeclineUpdate, the second to RetryUpdate. None and any unlisted state show nothing.
 */
using System;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs.ProductUpdate
{
    [ExportEx(typeof(IProductUpdateViewModel))]
    internal sealed class ProductUpdateViewModel : DisposableViewModel, IProductUpdateViewModel
    {
        private readonly IProductUpdateModel _model;
        private readonly IMessageBox _messageBox;
        /// <summary>
        /// Each factory is called once per matching state, so a repeated state opens a new dialog
        /// instance each time.
        /// </summary>
        private readonly Func<IProductUpdateLookingDialogViewModel> _lookingForUpdatesViewModel;
        private readonly Func<IProductUpdateFoundDialogViewModel> _updateFoundViewModel;
        private readonly Func<IProductUpdateUpToDateDialogViewModel> _upToDateViewModel;
        private readonly Func<IProductUpdateNoInternetDialogViewModel> _noInternetViewModel;
        private readonly Func<IProductUpdateDoneDialogViewModel> _updateDoneViewModel;
        private readonly Func<IProductUpdateFailedDialogViewModel> _updateFailedViewModel;
        /// <summary>
        /// Guards Initialize against a second subscription. It is set only after the subscribe call
        /// returns.
        /// </summary>
        private bool _initialized;

        public ProductUpdateViewModel(IProductUpdateModel model,
            IMessageBox messageBox,
            Func<IProductUpdateLookingDialogViewModel> lookingForUpdatesViewModel,
            Func<IProductUpdateFoundDialogViewModel> updateFoundViewModel,
            Func<IProductUpdateUpToDateDialogViewModel> upToDateViewModel,
            Func<IProductUpdateNoInternetDialogViewModel> noInternetViewModel,
            Func<IProductUpdateDoneDialogViewModel> updateDoneViewModel,
            Func<IProductUpdateFailedDialogViewModel> updateFailedViewModel)
        {
            _model = model;
            _messageBox = messageBox;
            _lookingForUpdatesViewModel = lookingForUpdatesViewModel;
            _updateFoundViewModel = updateFoundViewModel;
            _upToDateViewModel = upToDateViewModel;
            _noInternetViewModel = noInternetViewModel;
            _updateDoneViewModel = updateDoneViewModel;
            _updateFailedViewModel = updateFailedViewModel;
        }

        public void Initialize()
        {
            // Without this guard, a second call would subscribe again, and every state would then
            // show its dialog twice.
            if (_initialized) { return; }
            // The subscription handle goes to the base class's AddAnchor instead of a field of
            // this class.
            AddAnchor(_model.State.Subscribe(OnStateChange));
            _initialized = true;
        }

        private void OnStateChange(ProductUpdateState state)
        {
            // A value with no case here shows nothing, the same as None.
            switch (state)
            {
                case ProductUpdateState.LookingForUpdates:
                    _messageBox.Show(_lookingForUpdatesViewModel());
                    break;
                case ProductUpdateState.UpToDate:
                    _messageBox.Show(_upToDateViewModel());
                    break;
                case ProductUpdateState.UpdateFound:
                    // Only this case and UpdateFailed pass a callback. Results from the other
                    // dialogs are not read.
                    _messageBox.Show(_updateFoundViewModel(), OnUpdateFoundDialogClosed);
                    break;
                case ProductUpdateState.NoInternet:
                    _messageBox.Show(_noInternetViewModel());
                    break;
                case ProductUpdateState.UpdateDone:
                    _messageBox.Show(_updateDoneViewModel());
                    break;
                case ProductUpdateState.UpdateFailed:
                    _messageBox.Show(_updateFailedViewModel(), OnUpdateFailedDialogClosed);
                    break;
                case ProductUpdateState.None:
                    break;
            }
        }

        private void OnUpdateFoundDialogClosed(ModalDialogResultEventArgs args)
        {
            // Any result other than Yes, for example Retry, counts as a decline.
            if (args.Result != ModalDialogResult.Yes)
            {
                _model.DeclineUpdate();
            }
            else
            {
                _model.InstallUpdate();
            }
        }

        private void OnUpdateFailedDialogClosed(ModalDialogResultEventArgs args)
        {
            // Any result other than Retry does nothing here.
            if (args.Result == ModalDialogResult.Retry)
            {
                _model.RetryUpdate();
            }
        }
    }
}
