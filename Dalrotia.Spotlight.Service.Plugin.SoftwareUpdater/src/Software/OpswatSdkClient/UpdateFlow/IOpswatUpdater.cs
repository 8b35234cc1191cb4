/*
 * Updates one product by identifier, returning through Result either the outcome or an error
 * result.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.UpdateFlow
{
    using Dalrotia.Functional;
    using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
    using DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.DetectProducts;

    internal interface IOpswatUpdater
    {
        Result<UpdateOutcome, ErrorResult> Update(ProductIdentifier productIdentifier);
    }
}
