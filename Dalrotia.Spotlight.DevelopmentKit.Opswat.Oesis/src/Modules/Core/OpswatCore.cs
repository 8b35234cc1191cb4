/*
 * Gateway for the core SDK calls, registered with the container as IOpswatCore through the
 * ExportEx attribute. Each method wraps its arguments in a descriptor from the MethodInfo
 * namespace, passes it to the injected IOpswatSdkApi.Invoke, and returns that Result directly,
 * holding either the typed output or an OpswatSdkError. Apart from the API reference the class
 * keeps no state, so it imposes no order on its calls.
 */
using DryIocAttributes;
using Dalrotia.Functional;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.DetectProducts;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetComponents;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetOSInfo;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetProductInfo;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetRunningState;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetUninstallString;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetVersion;
using Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.Common.ClientServer;
using Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.OpswatInterface;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core
{
    [ExportEx(typeof(IOpswatCore))]
    internal sealed class OpswatCore : IOpswatCore
    {
        /// <summary>
        /// Injected through the constructor; it is the only collaborator and every method uses it.
        /// </summary>
        private readonly IOpswatSdkApi _opswatSdkApi;
        public OpswatCore(IOpswatSdkApi opswatSdkApi)
        {
            _opswatSdkApi = opswatSdkApi;
        }

        public Result<DetectProductsOutput, OpswatSdkError> DetectProducts()
        {
            // Takes no arguments: the descriptor sends only the DetectProducts method id in a
            // DefaultInput.
            return _opswatSdkApi.Invoke<DefaultInput, DetectProductsOutput>(new MethodInfo.DetectProductsInfo());
        }

        public Result<GetComponentsOutput, OpswatSdkError> GetComponents(int signature)
        {
            // The type arguments repeat those of the descriptor's interface, here
            // GetComponents.Input and GetComponentsOutput.
            return _opswatSdkApi.Invoke<DTO.GetComponents.Input, GetComponentsOutput>(new MethodInfo.GetComponentsInfo(signature));
        }

        public Result<GetOsInfoOutput, OpswatSdkError> GetOsInfo()
        {
            return _opswatSdkApi.Invoke<DefaultInput, GetOsInfoOutput>(new MethodInfo.GetOsInfo());
        }

        public Result<GetRunningStateOutput, OpswatSdkError> GetRunningState(int signature)
        {
            // The signature is passed through unchanged; this class does no range or validity
            // check on it.
            return _opswatSdkApi.Invoke<DTO.GetRunningState.Input, GetRunningStateOutput>(new MethodInfo.GetRunningStateInfo(signature));
        }

        public Result<GetVersionOutput, OpswatSdkError> GetVersion(int signature)
        {
            return _opswatSdkApi.Invoke<DTO.GetVersion.Input, GetVersionOutput>(new MethodInfo.GetVersionInfo(signature));
        }

        public Result<GetProductInfoOutput, OpswatSdkError> GetProductInfo(int signature, bool runDetection, bool detectUserInstalledMode)
        {
            // The input type is given as DefaultInput because the GetProductInfo descriptor
            // declares that type, even though the request it builds is the derived GetProductInfo
            // Input.
            return _opswatSdkApi.Invoke<DefaultInput, GetProductInfoOutput>(new MethodInfo.GetProductInfo(signature, runDetection, detectUserInstalledMode));
        }

        public Result<GetUninstallStringOutput, OpswatSdkError> GetUninstallString(int signature)
        {
            return _opswatSdkApi.Invoke<DTO.GetUninstallString.Input, GetUninstallStringOutput>(new MethodInfo.GetUninstallStringInfo(signature));
        }
    }
}
