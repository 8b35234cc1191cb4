using System;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Reactive;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs.ProductUpdate
{
    /// <summary>
    /// Drives the product update service: the check result arrives through its
    /// UpdateCheckFinished event; installing restarts the product, and the restarted UI asks
    /// (HandleFinishedUpdate) whether the version changed. A check that fails or cannot be started
    /// is shown as no connection.
    /// </summary>
    [ExportEx(typeof(IProductUpdateModel))]
    internal sealed class ProductUpdateModel : IProductUpdateModel, IDisposable
    {
        private readonly IProductUpdateServiceClient _updateService;
        private readonly UpdatableObservableProperty<ProductUpdateState> _state =
            new UpdatableObservableProperty<ProductUpdateState>(ProductUpdateState.None);
        private readonly ILogger _logger = LoggerFactory.GetLogger<ProductUpdateModel>();

        public ProductUpdateModel(IProductUpdateServiceClient updateService)
        {
            _updateService = updateService;
            _updateService.UpdateCheckFinished += OnUpdateCheckFinished;
        }

        public IReactiveProperty<ProductUpdateState> State => _state;

        public Task StartCheckForUpdatesAsync()
        {
            _state.Update(ProductUpdateState.LookingForUpdates);
            return Task.Run(() =>
            {
                var response = _updateService.StartCheckForUpdates();
                if (response?.IsSuccess() != true)
                {
                    _logger.Warning("Update check could not be started: {Response}", response?.Response);
                    _state.Update(ProductUpdateState.NoInternet);
                }
            });
        }

        public void InstallUpdate()
        {
            var response = _updateService.StartDownloadAndInstall();
            _logger.Debug("Product update started: {Response}", response?.Response);
            _state.Update(response?.IsSuccess() == true ? ProductUpdateState.None : ProductUpdateState.UpdateFailed);
        }

        public void DeclineUpdate()
        {
            _logger.Debug("Product update declined");
            _state.Update(ProductUpdateState.None);
        }

        public void RetryUpdate()
        {
            InstallUpdate();
        }

        public void HandleFinishedUpdate()
        {
            var response = _updateService.WasUpdateSuccessful();
            var succeeded = response?.IsSuccess() == true && response.Data;
            _logger.Debug("Product update finished, succeeded: {Succeeded}", succeeded);
            _state.Update(succeeded ? ProductUpdateState.UpdateDone : ProductUpdateState.UpdateFailed);
        }

        public void Dispose()
        {
            _updateService.UpdateCheckFinished -= OnUpdateCheckFinished;
            _state.Dispose();
        }

        private void OnUpdateCheckFinished(object sender, UpdateCheckFinishedArgs args)
        {
            _logger.Debug("Update check finished: {Result}", args.Result);
            switch (args.Result)
            {
                case UpdateCheckResult.UpdateAvailable:
                    _state.Update(ProductUpdateState.UpdateFound);
                    break;
                case UpdateCheckResult.NoUpdateAvailable:
                    _state.Update(ProductUpdateState.UpToDate);
                    break;
                default:
                    _state.Update(ProductUpdateState.NoInternet);
                    break;
            }
        }
    }
}
