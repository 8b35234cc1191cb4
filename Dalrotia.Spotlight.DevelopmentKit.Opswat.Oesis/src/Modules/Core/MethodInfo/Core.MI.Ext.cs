/*
 * Method descriptors for the core calls. Each class implements IOpswatMethodInfo with the input
 * and output types of one SDK method, and on every read of its Input property it builds a new
 * request holding the matching MethodId and any arguments captured in its constructor. OpswatCore
 * creates one descriptor per call and hands it to IOpswatSdkApi.Invoke with the same type
 * arguments as the descriptor's interface. Calls without arguments use DefaultInput; the others
 * use the Input class from their own DTO namespace.
 */
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.DetectProducts;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetComponents;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetOSInfo;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetProductInfo;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetRunningState;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetUninstallString;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetVersion;
using Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.Common.ClientServer;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.MethodInfo
{
    internal sealed class DetectProductsInfo :
        IOpswatMethodInfo<DefaultInput, DetectProductsOutput>
    {
        /// <summary>
        /// Expression-bodied, so each read allocates a new request object and reads never share
        /// state.
        /// </summary>
        public DefaultInput Input => new DefaultInput
        {
            Method = MethodId.DetectProducts
        };
    }

    internal sealed class GetComponentsInfo :
        IOpswatMethodInfo<DTO.GetComponents.Input, GetComponentsOutput>
    {
        /// <summary>
        /// Captured once, so every Input built by this descriptor carries the same signature.
        /// </summary>
        private readonly int _signature;

        public GetComponentsInfo(int signature)
        {
            _signature = signature;
        }

        /// <summary>
        /// The DTO.GetComponents prefix selects the Input class from that namespace, because
        /// several imported namespaces each declare a class named Input and an unqualified name
        /// would be ambiguous.
        /// </summary>
        public DTO.GetComponents.Input Input => new DTO.GetComponents.Input
        {
            Method = MethodId.GetComponents,
            Signature = _signature
        };
    }

    internal sealed class GetOsInfo :
        IOpswatMethodInfo<DefaultInput, GetOsInfoOutput>
    {
        public DefaultInput Input => new DefaultInput
        {
            Method = MethodId.GetOsInfo
        };
    }

    internal sealed class GetRunningStateInfo :
        IOpswatMethodInfo<DTO.GetRunningState.Input, GetRunningStateOutput>
    {
        private readonly int _signature;

        public GetRunningStateInfo(int signature)
        {
            _signature = signature;
        }

        public DTO.GetRunningState.Input Input => new DTO.GetRunningState.Input
        {
            Method = MethodId.GetRunningState,
            Signature = _signature
        };
    }

    internal sealed class GetUninstallStringInfo :
        IOpswatMethodInfo<DTO.GetUninstallString.Input, GetUninstallStringOutput>
    {
        private readonly int _signature;

        public GetUninstallStringInfo(int signature)
        {
            _signature = signature;
        }

        public DTO.GetUninstallString.Input Input => new DTO.GetUninstallString.Input
        {
            Method = MethodId.GetUninstallString,
            Signature = _signature
        };
    }

    internal sealed class GetVersionInfo :
        IOpswatMethodInfo<DTO.GetVersion.Input, GetVersionOutput>
    {
        private readonly int _signature;

        public GetVersionInfo(int signature)
        {
            _signature = signature;
        }

        public DTO.GetVersion.Input Input => new DTO.GetVersion.Input
        {
            Method = MethodId.GetVersion,
            Signature = _signature
        };
    }

    /// <summary>
    /// Declared against DefaultInput instead of its own Input class, so the Invoke call in
    /// OpswatCore also names DefaultInput as the input type argument.
    /// </summary>
    internal sealed class GetProductInfo :
        IOpswatMethodInfo<DefaultInput, GetProductInfoOutput>
    {
        private readonly int _signature;
        private readonly bool _runDetection;
        private readonly bool _detectUserInstalledMode;

        public GetProductInfo(int signature, bool runDetection, bool detectUserInstalledMode)
        {
            _signature = signature;
            _runDetection = runDetection;
            _detectUserInstalledMode = detectUserInstalledMode;
        }

        /// <summary>
        /// Builds the derived GetProductInfo Input carrying the signature and both flags, and
        /// returns it through its DefaultInput base type.
        /// </summary>
        public DefaultInput Input => new DTO.GetProductInfo.Input
        {
            Method = MethodId.GetProductInfo,
            Signature = _signature,
            RunDetection = _runDetection,
            DetectUserInstalledMode = _detectUserInstalledMode
        };
    }
}
