/*
 * Names six detection kinds, each pinned to an explicit int from 0 to 5, so reordering members
 * never changes their numbers.
 */
namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    public enum DetectionType: int
    {
        RtpFileDetection = 0,
        MaliciousDownloadBlocked = 1,
        UnsafeWebsiteBlocked = 2,
        UnsafeConnectionBlocked = 3,
        DeniedDomainBlocked = 4,
        BehaviorBasedDetection = 5
    }
}
