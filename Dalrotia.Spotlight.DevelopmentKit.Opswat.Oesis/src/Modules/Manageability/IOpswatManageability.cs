using Dalrotia.Functional;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetAgentState;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetInstalledPatches;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetMissingPatches;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.InstallMissingPatches;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability
{
    /// <summary>
    /// The SDK's patch management calls for a patch agent product (for example Windows Update).
    /// </summary>
    public interface IOpswatManageability
    {
        Result<GetAgentStateOutput, OpswatSdkError> GetAgentState(int signature);

        Result<GetInstalledPatchesOutput, OpswatSdkError> GetInstalledPatches(int signature);

        Result<GetMissingPatchesOutput, OpswatSdkError> GetMissingPatches(int signature);

        Result<InstallMissingPatchesOutput, OpswatSdkError> InstallMissingPatches(int signature, DTO.InstallMissingPatches.Patch[] patches);
    }
}
