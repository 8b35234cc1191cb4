namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support
{
    public interface IResolverModeSelector
    {
        ResolverMode Mode { get; }
    }
}
