/*
 * Declares a check of whether a version rule string is supported.
 */
namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.PrivacyProfile
{
    public interface IVersionChecker
    {
        bool IsSupported(string versionRule);
    }
}
