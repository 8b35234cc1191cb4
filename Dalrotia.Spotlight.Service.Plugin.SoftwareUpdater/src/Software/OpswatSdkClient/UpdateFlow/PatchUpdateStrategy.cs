/*
 * Decides whether a detected product is patched through the manageability module, and drives that
 * patch flow. A product counts as patchable when its categories include patch management. Update
 * re-reads the missing patches for the signature, picks the first one that matches the id, and
 * installs only that patch. It then maps the result to an outcome or an error code. SDK failures
 * are logged, and some return codes are downgraded to warnings.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.UpdateFlow;

using System;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.DetectProducts;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetMissingPatches;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.InstallMissingPatches;
using DryIocAttributes;
using Serilog;
using Serilog.Events;

[ExportEx(typeof(IPatchUpdateStrategy))]
internal class PatchUpdateStrategy : IPatchUpdateStrategy
{
    private const int WindowsUpdateAgentSignature = 1103;

    private readonly IOpswatManageability _opswatManageability;
    private readonly ILogger _logger = LoggerFactory.GetLogger<PatchUpdateStrategy>();

    public PatchUpdateStrategy(IOpswatManageability opswatManageability) =>
        _opswatManageability = opswatManageability;

    /// <summary>
    /// Null categories count as no patches, because the == true comparison turns the nullable
    /// result into false.
    /// </summary>
    public bool HasMissingPatches(ProductInfo product) =>
        product.Categories?.Contains(Category.PatchMgmt) == true;

    /// <summary>
    /// The signature must match and the agent must also report as enabled. An error in the
    /// agent-state lookup counts as disabled.
    /// </summary>
    public bool IsWindowsUpdateAgent(ProductInfo product) =>
        product.Signature.Equals(WindowsUpdateAgentSignature) && IsPatchAgentEnabled(product);

    /// <summary>
    /// Products without patch management skip the SDK call and get an empty array as a success.
    /// </summary>
    public Result<MissingPatch[], OpswatSdkError> GetMissingPatches(ProductInfo product) =>
        HasMissingPatches(product) ? GetMissingPatches(product.Signature) : Array.Empty<MissingPatch>();

    /// <summary>
    /// If no patch in the list matches the id, there is nothing to install and the result is
    /// AlreadyUpToDate. A fetch error becomes FetchUpdatesError.
    /// </summary>
    public Result<UpdateOutcome, ErrorResult> Update(ComplexProductId id) =>
        GetMissingPatches(id.Signature).Match(
            patches => patches
                .FirstOrNone(id.IsFor)
                .Match(
                    patch => Update(id, patch),
                    () => UpdateOutcome.AlreadyUpToDate),
            error => new ErrorResult(ErrorCode.FetchUpdatesError, error));

    private bool IsPatchAgentEnabled(ProductInfo product) =>
        _opswatManageability.GetAgentState(product.Signature).Match(
            state => state.Enabled,
            _ => false);

    /// <summary>
    /// The content of the install result is ignored. Whether a reboot is required comes from the
    /// patch found before installing.
    /// </summary>
    private Result<UpdateOutcome, ErrorResult> Update(ComplexProductId id, MissingPatch patch) =>
        _opswatManageability.InstallMissingPatches(id.Signature, new[] { CreateInstallPatch(patch) })
            .Match<Result<UpdateOutcome, ErrorResult>>(
                _ => patch.RebootRequired
                    ? UpdateOutcome.AppliedOnReboot
                    : UpdateOutcome.Applied,
                error => LogAndCreateError(id, error));

    /// <summary>
    /// A null patch list from the SDK becomes an empty array, so a successful result here never
    /// holds null.
    /// </summary>
    private Result<MissingPatch[], OpswatSdkError> GetMissingPatches(int signature) =>
        _opswatManageability.GetMissingPatches(signature).Match(
            patchInfo => patchInfo.Patches ?? Array.Empty<MissingPatch>(),
            LogError);

    private static Patch CreateInstallPatch(MissingPatch missingPatch) =>
        new()
        {
            Title = missingPatch.Title,
            Product = missingPatch.Product,
            Vendor = missingPatch.Vendor
        };

    /// <summary>
    /// Timeout, BadRequest and NotImplemented are logged at Warning, and any other code at Error.
    /// </summary>
    private static LogEventLevel GetErrorLogLevel(ReturnCode code) => code switch
    {
        ReturnCode.Timeout or
            ReturnCode.BadRequest or
            ReturnCode.NotImplemented => LogEventLevel.Warning,
        _ => LogEventLevel.Error
    };

    private ErrorResult LogAndCreateError(ComplexProductId id, OpswatSdkError error)
    {
        _logger.Warning("Error installing patch for product with signature {Signature}: {Error}", id.Signature, error);
        return new ErrorResult(ErrorCode.InstallationFailed, error);
    }

    private Result<MissingPatch[], OpswatSdkError> LogError(OpswatSdkError err)
    {
        _logger.Write(GetErrorLogLevel(err.Code), "Failed to get missing patches from SDK: {Error}", err);
        return Result<MissingPatch[], OpswatSdkError>.Error(err);
    }
}
