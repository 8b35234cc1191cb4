/*
 * Lists feature states; Undefined is first and is the default, separate from Default.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Models
{
    internal enum FeatureState
    {
        Undefined,
        Default,
        Enabled,
        Disabled
    }
}
