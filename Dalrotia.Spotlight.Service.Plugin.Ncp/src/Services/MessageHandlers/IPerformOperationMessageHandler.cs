namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    /// <summary>
    /// The handler of PerformOperation messages, which other handlers forward operations to.
    /// </summary>
    internal interface IPerformOperationMessageHandler : IMessageHandler
    {
    }
}
