/*
 * Method descriptors for the manageability calls, built the same way as the core ones: each stores
 * its constructor arguments and, on every read of Input, returns a new request with the matching
 * MethodId. OpswatManageability passes these descriptors to IOpswatSdkApi.Invoke.
 */
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetAgentState;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetInstalledPatches;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetMissingPatches;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.InstallMissingPatches;
using Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.Common.ClientServer;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.MethodInfo
{
    /// <summary>
    /// Reuses the GetInstalledPatches Input class for its request, so OpswatManageability names
    /// that type in its Invoke call; the method id set in Input is GetAgentState.
    /// </summary>
    internal sealed class GetAgentStateInfo :
        IOpswatMethodInfo<DTO.GetInstalledPatches.Input, GetAgentStateOutput>
    {
        private readonly int _signature;

        public GetAgentStateInfo(int signature)
        {
            _signature = signature;
        }

        public DTO.GetInstalledPatches.Input Input => new DTO.GetInstalledPatches.Input
        {
            Method = MethodId.GetAgentState,
            Signature = _signature
        };
    }

    internal sealed class GetInstalledPatchesInfo :
        IOpswatMethodInfo<DTO.GetInstalledPatches.Input, GetInstalledPatchesOutput>
    {
        private readonly int _signature;

        public GetInstalledPatchesInfo(int signature)
        {
            _signature = signature;
        }

        public DTO.GetInstalledPatches.Input Input => new DTO.GetInstalledPatches.Input
        {
            Method = MethodId.GetInstalledPatches,
            Signature = _signature
        };
    }

    internal sealed class GetMissingPatchesInfo :
        IOpswatMethodInfo<DTO.GetMissingPatches.Input, GetMissingPatchesOutput>
    {
        private readonly int _signature;

        public GetMissingPatchesInfo(int signature)
        {
            _signature = signature;
        }

        public DTO.GetMissingPatches.Input Input => new DTO.GetMissingPatches.Input
        {
            Method = MethodId.GetMissingPatches,
            Signature = _signature
        };
    }

    internal class InstallMissingPatchesInfo :
        IOpswatMethodInfo<DTO.InstallMissingPatches.Input, InstallMissingPatchesOutput>
    {
        private readonly int _signature;
        /// <summary>
        /// Holds the caller's array reference as given, and every Input built shares that same
        /// array, so changes the caller makes later appear in requests built afterwards.
        /// </summary>
        private readonly DTO.InstallMissingPatches.Patch[] _patches;

        public InstallMissingPatchesInfo(int signature, DTO.InstallMissingPatches.Patch[] patches)
        {
            _signature = signature;
            _patches = patches;
        }

        /// <summary>
        /// Patches is sent as passed; a null or empty array is not checked here.
        /// </summary>
        public DTO.InstallMissingPatches.Input Input => new DTO.InstallMissingPatches.Input
        {
            Method = MethodId.InstallMissingPatches,
            Signature = _signature,
            Patches = _patches,
        };
    }
}
