using Dalrotia.Functional;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules;
using Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.Common.ClientServer;

namespace Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.OpswatInterface
{
    /// <summary>
    /// Runs one SDK call: sends the method info's request and reads the reply as TOutput, or
    /// returns the SDK's error.
    /// </summary>
    public interface IOpswatSdkApi
    {
        Result<TOutput, OpswatSdkError> Invoke<TInput, TOutput>(IOpswatMethodInfo<TInput, TOutput> methodInfo)
            where TInput : DefaultInput
            where TOutput : OutputBase;
    }
}
