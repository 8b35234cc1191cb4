/*
 * Gateway for the manageability SDK calls, registered as IOpswatManageability through ExportEx.
 * Each method wraps its arguments in a descriptor from the Manageability.MethodInfo namespace and
 * returns the Result of IOpswatSdkApi.Invoke directly, holding either the typed output or an
 * OpswatSdkError.
 */
using DryIocAttributes;
using Dalrotia.Functional;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetAgentState;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetInstalledPatches;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetMissingPatches;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.InstallMissingPatches;
using Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.Common.ClientServer;
using Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.OpswatInterface;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability
{
    [ExportEx(typeof(IOpswatManageability))]
    internal sealed class OpswatManageability : IOpswatManageability
    {
        /// <summary>
        /// Injected API handle; it is the class's only state and all four methods share it.
        /// </summary>
        private readonly IOpswatSdkApi _opswatSdkApi;
        public OpswatManageability(IOpswatSdkApi opswatSdkApi)
        {
            _opswatSdkApi = opswatSdkApi;
        }

        public Result<GetAgentStateOutput, OpswatSdkError> GetAgentState(int signature)
        {
            // Names GetInstalledPatches.Input as the input type argument because GetAgentStateInfo
            // declares that type.
            return _opswatSdkApi.Invoke<DTO.GetInstalledPatches.Input, GetAgentStateOutput>(new MethodInfo.GetAgentStateInfo(signature));
        }

        public Result<GetInstalledPatchesOutput, OpswatSdkError> GetInstalledPatches(int signature)
        {
            return _opswatSdkApi.Invoke<DTO.GetInstalledPatches.Input, GetInstalledPatchesOutput>(new MethodInfo.GetInstalledPatchesInfo(signature));
        }

        public Result<GetMissingPatchesOutput, OpswatSdkError> GetMissingPatches(int signature)
        {
            return _opswatSdkApi.Invoke<DTO.GetMissingPatches.Input, GetMissingPatchesOutput>(new MethodInfo.GetMissingPatchesInfo(signature));
        }

        /// <summary>
        /// The patches array goes to the descriptor unchanged and ends up in the request's Patches
        /// member; on success the result carries no data beyond what OutputBase holds.
        /// </summary>
        public Result<InstallMissingPatchesOutput, OpswatSdkError> InstallMissingPatches(int signature, DTO.InstallMissingPatches.Patch[] patches)
        {
            return _opswatSdkApi.Invoke<DTO.InstallMissingPatches.Input, InstallMissingPatchesOutput>(new MethodInfo.InstallMissingPatchesInfo(signature, patches));
        }
    }
}
