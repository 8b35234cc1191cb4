namespace Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.Common.ClientServer
{
    /// <summary>
    /// One SDK call: the request to send, typed together with the reply it is read back as.
    /// </summary>
    public interface IOpswatMethodInfo<out TInput, TOutput>
        where TInput : DefaultInput
        where TOutput : OutputBase
    {
        TInput Input { get; }
    }
}
