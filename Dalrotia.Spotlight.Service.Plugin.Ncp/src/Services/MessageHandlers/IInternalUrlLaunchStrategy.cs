namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    internal interface IInternalUrlLaunchStrategy : IUrlLaunchStrategy
    {
    }
}
