namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
}
