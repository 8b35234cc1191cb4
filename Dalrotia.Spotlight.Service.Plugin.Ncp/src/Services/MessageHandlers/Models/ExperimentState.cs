/*
 * Lists experiment states; Undefined is first, so it is the enum's default value.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Models
{
    internal enum ExperimentState
    {
        Undefined,
        Enabled,
        Disabled
    }
}
