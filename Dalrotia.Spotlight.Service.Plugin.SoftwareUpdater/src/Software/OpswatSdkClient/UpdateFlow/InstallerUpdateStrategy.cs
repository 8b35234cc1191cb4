/*
 * Updates a product by fetching every vendor installer the vulnerability SDK lists for it and
 * running them one by one. Update first asks the core SDK for product info and the product filter
 * whether the product is supported. It then checks the patch level and returns AlreadyUpToDate
 * without downloading when the product is current. Otherwise installers are fetched into a fresh
 * temporary directory, each is preceded by all registered pre-update actions, and their outcomes
 * are folded into one result. The directory is removed afterwards or scheduled for deletion on
 * reboot, and HasUpdates uses the same listing without a download path.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Products;
using DryIocAttributes;
using Serilog;
using OpswatReturnCode = Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.ReturnCode;
using GetLatestInstallerOutput = Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Vulnerability.DTO.GetLatestInstaller.GetLatestInstallerOutput;

using OpswatSdkError = Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.OpswatSdkError;


namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.UpdateFlow
{
    [ExportEx(typeof(IInstallerUpdateStrategy))]
    internal class InstallerUpdateStrategy : IInstallerUpdateStrategy
    {
        private readonly DevelopmentKit.Opswat.Oesis.Modules.Core.IOpswatCore _opswatCore;
        private readonly DevelopmentKit.Opswat.Oesis.Modules.Vulnerability.IOpswatVulnerability _opswatVulnerability;
        private readonly DevelopmentKit.Opswat.Oesis.IOpswatDownloadTokenProvider _opswatDownloadTokenProvider;
        private readonly IProductFilter _productFilter;
        private readonly IOsIdProvider _osIdProvider;
        private readonly IVersionInfoProvider _versionInfoProvider;
        private readonly IFileSystemBackend _fileSystemBackend;
        private readonly IEnumerable<IPreUpdateAction> _preUpdateActions;
        private readonly ILogger _logger = LoggerFactory.GetLogger<InstallerUpdateStrategy>();

        public InstallerUpdateStrategy(
            DevelopmentKit.Opswat.Oesis.Modules.Core.IOpswatCore opswatCore,
            DevelopmentKit.Opswat.Oesis.Modules.Vulnerability.IOpswatVulnerability opswatVulnerability,
            DevelopmentKit.Opswat.Oesis.IOpswatDownloadTokenProvider opswatDownloadTokenProvider,
            IProductFilter productFilter,
            IOsIdProvider osIdProvider,
            IVersionInfoProvider versionInfoProvider,
            IFileSystemBackend fileSystemBackend,
            IEnumerable<IPreUpdateAction> preUpdateActions)
        {
            _opswatCore = opswatCore;
            _opswatVulnerability = opswatVulnerability;
            _opswatDownloadTokenProvider = opswatDownloadTokenProvider;
            _osIdProvider = osIdProvider;
            _versionInfoProvider = versionInfoProvider;
            _fileSystemBackend = fileSystemBackend;
            _productFilter = productFilter;
            _preUpdateActions = preUpdateActions;
        }

        public bool HasUpdates(int signature)
        {
            var fetchUpdates = GetLatestInstallers(signature);

            // True only when the listing succeeds with at least one installer. Any SDK error,
            // including an unrecognised catalog entry, yields false.
            return fetchUpdates.Match(
                installers => installers.Any(),
                err => false);
        }

        public Result<UpdateOutcome, ErrorResult> Update(ComplexProductId id)
        {
            // Some holds the failure, so an unsupported or unreadable product returns before the
            // patch level is queried.
            if (CheckSupportedProduct(id).TryGetValue(out var failure))
            {
                return failure;
            }

            // A current patch level short-circuits to AlreadyUpToDate, so nothing is downloaded or
            // installed. A failed query becomes FetchUpdatesError carrying the SDK error.
            return _opswatVulnerability.GetProductPatchLevel(id.Signature, 1)
                .Match<Result<UpdateOutcome, ErrorResult>>(
                    patchLevel => patchLevel.IsCurrent ? UpdateOutcome.AlreadyUpToDate : UpdateInternal(id),
                    error =>
                    {
                        _logger.Error("Failed to get product patch level: {Error}", error);
                        return new ErrorResult(ErrorCode.FetchUpdatesError, error);
                    }
                );
        }

        private Maybe<ErrorResult> CheckSupportedProduct(ComplexProductId id)
        {
            // Returns None for a supported product, an InvalidProduct error when the filter
            // rejects it, and a FetchUpdatesError carrying the SDK error when the product info
            // cannot be read.
            return _opswatCore.GetProductInfo(id.Signature, true, true).Match(
                output => _productFilter.IsSupported(output.DetectedProduct) ? Maybe.None : Maybe.Some(
                    new ErrorResult(ErrorCode.InvalidProduct)),
                err =>
                {
                    _logger.Error("Failed to get product info: {Error}", err);
                    return Maybe.Some(new ErrorResult(ErrorCode.FetchUpdatesError, err));
                });
        }

        private Result<UpdateOutcome, ErrorResult> UpdateInternal(ComplexProductId id)
        {
            // Each update gets its own temporary directory, which the finally block clears whether
            // listing or installing succeeds, fails or throws.
            var downloadPath = _fileSystemBackend.CreateTemporaryDirectory();

            try
            {
                var fetchUpdates = GetLatestInstallers(id.Signature, downloadPath);

                // Select is lazy, so Aggregate runs the installs in listing order, and every
                // installer is run even after an earlier one has failed. With no installers the
                // seed is returned, giving AlreadyUpToDate.
                return fetchUpdates.MatchSuccess(
                    installers => installers
                        .Select(Install)
                        .Aggregate(Result<UpdateOutcome, ErrorResult>.Success(UpdateOutcome.AlreadyUpToDate),
                            AggregateResult));
            }
            finally
            {
                // If the directory cannot be deleted now, deletion is left to the next reboot
                // instead of failing the update.
                if (downloadPath != null && !_fileSystemBackend.DeleteDirectory(downloadPath))
                {
                    _fileSystemBackend.ScheduleDeleteAfterReboot(downloadPath);
                }
            }
        }

        private Result<List<GetLatestInstallerOutput>, ErrorResult> GetLatestInstallers(
            int signature,
            string? downloadPath = null)
        {
            OpswatSdkError lastError = null;
            var index = 0;

            var installers = new List<GetLatestInstallerOutput>();
            // Read once, so every index is requested with the same language and architecture.
            var versionInfo = _versionInfoProvider.GetVersion(signature);

            // The SDK is queried with index 0, 1, 2 and so on until it returns an error. The loop
            // has no other exit, so lastError is always set when the switch is reached.
            while (lastError == null)
            {
                // downloadFlags is 1 only when a download path is given, as from UpdateInternal.
                // HasUpdates passes no path and gets flag 0.
                var installerResult = _opswatVulnerability.GetLatestInstaller(signature,
                    downloadPath: downloadPath,
                    downloadFlags: downloadPath != null ? 1 : 0,
                    osId: _osIdProvider.Id,
                    lpLanguage: versionInfo.Language,
                    nArchitecture: versionInfo.Architecture,
                    bIndex: index,
                    bIncludeDetails: 1,
                    downloadToken: _opswatDownloadTokenProvider.Get(),
                    clientName: ProductDefinitions.CompanyName + " Software Updater"
                );

                installerResult.Match(
                    installer => installers.Add(installer),
                    error => lastError = error
                );

                index++;
            }

            switch (lastError.Code)
            {
                // This code marks the end of the list. If indexes 0 and 1 succeed and index 2
                // returns it, both installers are returned; if index 0 returns it, the list is
                // empty and the result is still a success.
                case OpswatReturnCode.ERR_NO_VENDOR_INSTALLER_AVAILABLE:
                    return installers;
                // An unrecognised catalog entry is logged only at information level but is still
                // returned as a failure, and any installers gathered before it are discarded.
                case OpswatReturnCode.ERR_INFP_UNRECOG_CATALOG:
                    _logger.Information("No update is available for product {Signature}", signature);
                    return new ErrorResult(ErrorCode.FetchUpdatesError, lastError);
                default:
                    _logger.Error(
                        "Failed to get latest installers from SDK for product {Signature}: {Error}",
                        signature,
                        lastError);
                    return new ErrorResult(ErrorCode.FetchUpdatesError, lastError);
            }
        }

        private Result<UpdateOutcome, ErrorResult> Install(GetLatestInstallerOutput installer)
        {
            // Runs all pre-update actions ahead of each install, passing that installer's
            // signature, so with two installers each action is called twice.
            _preUpdateActions.ForEach(action =>
            {
                action.Execute(installer.Signature);
            });

            var installerResult = _opswatVulnerability.InstallFromFiles(
                signature: installer.Signature,
                installerPathOrFolder: installer.Path,
                dwFlags: 0,
                lpLanguage: installer.Language,
                nArchitecture: installer.Architecture,
                downloadVerificationCode: null,
                bTurboMode: 1);

            // RequireRestart equal to 1 maps to RestartRequired, and any other value maps to
            // Success.
            return installerResult.Match<Result<UpdateOutcome, ErrorResult>>(
                output => output.RequireRestart == 1 ? UpdateOutcome.RestartRequired : UpdateOutcome.Success,
                error =>
                {
                    // A patch or setup in use is reported as CannotTerminateProduct, which
                    // OpswatUpdater logs as a warning rather than an error. Every other SDK error
                    // becomes InstallationFailed.
                    if (error.Code == OpswatReturnCode.ERR_INST_PATCH_OR_SETUP_IN_USE)
                    {
                        _logger.Warning(
                            "Unable to install update with index {Index} for product signature {Signature} because it is currently in use. Scheduling update-on-reboot",
                            installer.Index,
                            installer.Signature);
                        return new ErrorResult(ErrorCode.CannotTerminateProduct, error);
                    }

                    _logger.Error(
                        "Error installing update with index {Index} for product signature {Signature}. Error: {Error}",
                        installer.Index,
                        installer.Signature,
                        error);
                    return new ErrorResult(ErrorCode.InstallationFailed, error);
                }
            );
        }

        /// <summary>
        /// Two successes combine to the greater UpdateOutcome by enum value. The success branch is
        /// applied only through MatchSuccess, so an error on either side is carried through instead
        /// of a success.
        /// </summary>
        private static Result<UpdateOutcome, ErrorResult> AggregateResult(
            Result<UpdateOutcome, ErrorResult> prev,
            Result<UpdateOutcome, ErrorResult> current) =>
            current.MatchSuccess(
                success => prev.MatchSuccess(prevSuccess =>
                    Result<UpdateOutcome, ErrorResult>.Success(
                        success > prevSuccess ? success : prevSuccess)));
    }
}
