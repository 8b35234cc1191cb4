using Dalrotia.Functional;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.DetectProducts;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetComponents;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetOSInfo;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetProductInfo;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetRunningState;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetUninstallString;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetVersion;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core
{
    /// <summary>
    /// The SDK's core calls: product detection and what is known of one detected product.
    /// </summary>
    public interface IOpswatCore
    {
        Result<DetectProductsOutput, OpswatSdkError> DetectProducts();

        Result<GetComponentsOutput, OpswatSdkError> GetComponents(int signature);

        Result<GetOsInfoOutput, OpswatSdkError> GetOsInfo();

        Result<GetRunningStateOutput, OpswatSdkError> GetRunningState(int signature);

        Result<GetVersionOutput, OpswatSdkError> GetVersion(int signature);

        Result<GetProductInfoOutput, OpswatSdkError> GetProductInfo(int signature, bool runDetection, bool detectUserInstalledMode);

        Result<GetUninstallStringOutput, OpswatSdkError> GetUninstallString(int signature);
    }
}
