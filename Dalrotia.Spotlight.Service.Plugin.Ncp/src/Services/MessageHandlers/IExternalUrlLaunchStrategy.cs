namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    internal interface IExternalUrlLaunchStrategy : IUrlLaunchStrategy
    {
    }
}
