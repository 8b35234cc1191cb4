/*
 * Holds a shared integer error code constant for the no-connection case.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    internal static class ErrorCodes
    {
        public const int NoConnection = -17;
    }
}
