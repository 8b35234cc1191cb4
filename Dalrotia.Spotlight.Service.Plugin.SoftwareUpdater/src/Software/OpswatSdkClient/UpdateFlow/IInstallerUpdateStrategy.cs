/*
 * Extends the update strategy with a check for whether the product with the given signature has
 * updates.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.UpdateFlow
{
    using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.DetectProducts;

    internal interface IInstallerUpdateStrategy : IUpdateStrategy
    {
        bool HasUpdates(int signature);
    }
}
