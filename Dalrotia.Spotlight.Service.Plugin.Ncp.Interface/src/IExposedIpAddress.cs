/*
 * Declares an exposed address whose only member returns a masked string.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Interface
{
    public interface IExposedIpAddress
    {
        string ToMaskedString();
    }
}
