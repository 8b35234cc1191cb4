/*
 * Declares a read-only key and value pair for a URL parameter.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Models
{
    internal interface IUrlParameterModel
    {
        string Key { get; }

        string Value { get; }
    }
}
