/*
 * Updates one product: parses the identifier into a ComplexProductId, hands it to the patch
 * strategy when it is a patch and to the installer strategy otherwise, and logs the outcome before
 * returning it unchanged. Exceptions thrown by either strategy are caught and reported as
 * ErrorCode.Unknown, so callers receive a Result rather than an exception from the update itself.
 */
using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.UpdateFlow
{
    [ExportEx(typeof(IOpswatUpdater))]
    internal class OpswatUpdater : IOpswatUpdater
    {
        private readonly IInstallerUpdateStrategy _installerUpdateStrategy;
        private readonly IPatchUpdateStrategy _patchUpdateStrategy;
        private readonly ILogger _logger = LoggerFactory.GetLogger<OpswatUpdater>();

        public OpswatUpdater(
            IInstallerUpdateStrategy installerUpdateStrategy,
            IPatchUpdateStrategy patchUpdateStrategy)
        {
            _installerUpdateStrategy = installerUpdateStrategy;
            _patchUpdateStrategy = patchUpdateStrategy;
        }

        public Result<UpdateOutcome, ErrorResult> Update(ProductIdentifier productIdentifier)
        {
            var result = UpdateInternal(productIdentifier);

            LogOutcome(productIdentifier, result);

            return result;
        }

        private Result<UpdateOutcome, ErrorResult> UpdateInternal(ProductIdentifier productIdentifier)
        {
            // An identifier that cannot be parsed yields InvalidProduct with no SDK error. The
            // installer strategy uses the same code for unsupported products, so both cases log
            // the same message.
            if (!ComplexProductId.TryParse(productIdentifier, out var processorId))
            {
                return new ErrorResult(ErrorCode.InvalidProduct, null);
            }

            try
            {
                // Both strategies share IUpdateStrategy, and the cast gives the conditional
                // expression that single type.
                return (processorId.IsPatch
                        ? (IUpdateStrategy)_patchUpdateStrategy
                        : _installerUpdateStrategy)
                    .Update(processorId);
            }
            catch (Exception ex)
            {
                // The exception is logged here with its details. The Unknown result carries no SDK
                // error, so LogError can only say that an exception occurred.
                _logger.Error(ex, "Failed to run update for {ProductIdentifier}", productIdentifier);
                return new ErrorResult(ErrorCode.Unknown, null);
            }
        }

        /// <summary>
        /// Called for both the success and error branches after the update. Logging never changes
        /// the returned result.
        /// </summary>
        private void LogOutcome(ProductIdentifier productIdentifier, Result<UpdateOutcome, ErrorResult> outcome)
        {
            outcome.Match(
                success => LogSuccess(productIdentifier, success),
                error => LogError(productIdentifier, error));
        }

        private void LogSuccess(ProductIdentifier productIdentifier, UpdateOutcome outcome)
        {
            // AlreadyUpToDate and RestartRequired are logged as warnings, while Success and any
            // other value fall to the information-level default.
            switch (outcome)
            {
                case UpdateOutcome.AlreadyUpToDate:
                    _logger.Warning(
                        "Update is not necessary for {ProductIdentifier} as the product is already up to date",
                        productIdentifier);
                    break;
                case UpdateOutcome.RestartRequired:
                    _logger.Warning("Successfully installed patches for product {ProductIdentifier}. Restart is required.", productIdentifier);
                    break;
                default:
                    _logger.Information("Successfully installed patches for product {ProductIdentifier}", productIdentifier);
                    break;
            }
        }

        private void LogError(ProductIdentifier productIdentifier, ErrorResult error)
        {
            // CannotTerminateProduct is the only code logged as a warning. Unknown and any code
            // not listed share the exception message.
            switch (error.Code)
            {
                case ErrorCode.InvalidProduct:
                    _logger.Error("Failed to update product {ProductIdentifier}. Invalid product identifier", productIdentifier);
                    break;
                case ErrorCode.FetchUpdatesError:
                    _logger.Error("Failed to update product {ProductIdentifier}. Couldn't get update information", productIdentifier);
                    break;
                case ErrorCode.InstallationFailed:
                    _logger.Error("Failed to update product {ProductIdentifier}. Installation failed", productIdentifier);
                    break;
                case ErrorCode.CannotTerminateProduct:
                    _logger.Warning("Failed to update product {ProductIdentifier}. Product is currently in use",
                        productIdentifier);
                    break;
                case ErrorCode.Unknown:
                default:
                    _logger.Error("Failed to update product {ProductIdentifier}. Exception occurred", productIdentifier);
                    break;
            }
        }
    }
}
