// Replaces the OPSWAT SDK bridge that runs the SDK's calls (IOpswatSdkApi): a plain stand-in, as the native SDK is not here; every call is answered that the SDK cannot serve it.
using Dalrotia.Functional;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules;
using Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.Common.ClientServer;
using Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.OpswatInterface;
using DryIocAttributes;

namespace OpswatSdk
{
    [ExportEx(typeof(IOpswatSdkApi))]
    public sealed class OpswatSdkApi : IOpswatSdkApi
    {
        public Result<TOutput, OpswatSdkError> Invoke<TInput, TOutput>(IOpswatMethodInfo<TInput, TOutput> methodInfo)
            where TInput : DefaultInput
            where TOutput : OutputBase
        {
            return Result<TOutput, OpswatSdkError>.Error(
                new OpswatSdkError(ReturnCode.NotImplemented, $"The OPSWAT SDK is not available here ({methodInfo.Input.Method})."));
        }
    }
}
