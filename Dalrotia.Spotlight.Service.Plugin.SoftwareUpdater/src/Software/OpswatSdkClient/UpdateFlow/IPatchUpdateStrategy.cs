/*
 * Extends the update strategy with patch queries for a detected product: whether patches are
 * missing, whether it is the Windows Update Agent, and the list of missing patches or an SDK
 * error.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.UpdateFlow
{
    using Dalrotia.Functional;
    using Spotlight.DevelopmentKit.Opswat.Oesis.Modules;
    using Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.DetectProducts;
    using Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetMissingPatches;

    internal interface IPatchUpdateStrategy : IUpdateStrategy
    {
        bool HasMissingPatches(ProductInfo product);

        bool IsWindowsUpdateAgent(ProductInfo product);

        Result<MissingPatch[], OpswatSdkError> GetMissingPatches(ProductInfo product);
    }
}
