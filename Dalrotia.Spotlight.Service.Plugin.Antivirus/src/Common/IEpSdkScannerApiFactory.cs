/*
 * Internal factory whose Create returns an IScannerApi instance on each call.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    interface IEpSdkScannerApiFactory
    {
        Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.IScannerApi Create();
    }
}
