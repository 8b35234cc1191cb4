namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Interfaces
{
    public delegate void OnProgress(double progress, string location);
}
