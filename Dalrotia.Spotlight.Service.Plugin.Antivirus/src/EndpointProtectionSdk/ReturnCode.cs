/*
 * Enumerates operation outcomes; Success, listed first, is the zero and default value.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk
{
    public enum ReturnCode
    {
        Success,
        NotInstalled,
        NotConnected,
        ConnectionTimeout,
        OperationCanceledByUser,
        UnexpectedError
    }
}
