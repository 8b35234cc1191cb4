/*
 * The aliases reuse the values 0 to 2. A member appended after SuccessUpdateNotAvailable without a
 * value would get 1 and equal UpdateAvailable.
 */
namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public enum UpdateCheckResult
    {
        NoUpdateAvailable,
        UpdateAvailable,
        Error,

        Failed = Error,
        SuccessUpdateAvailable = UpdateAvailable,
        SuccessUpdateNotAvailable = NoUpdateAvailable
    }
}
