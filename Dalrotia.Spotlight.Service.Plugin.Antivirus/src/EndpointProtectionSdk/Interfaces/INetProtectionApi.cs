/*
 * Declares control of network protection: starting it, stopping it and checking whether it is
 * active. It also declares a status-change event and events for blacklisted domains, detected
 * files, web content category matches and invalid certificates. StopProtectionAsTrusted is a
 * second stop operation with the same signature as StopProtection.
 */
using Dalrotia.EndpointProtection;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces
{
    public interface INetProtectionApi
    {
        event System.EventHandler<ProtectionStatus> StatusChanged;
        event System.EventHandler<InfoOnDomainBlacklisted> DomainBlacklisted;
        event System.EventHandler<InfoOnFileDetected> FileDetected;
        event System.EventHandler<InfoOnWebContentCategoryMatch> WebContentCategoryMatch;
        event System.EventHandler<InfoOnInvalidCertificate> InvalidCertificate;
        Functional.Result<bool, EpSdkError> IsActive();
        Functional.Result<bool, EpSdkError> StartProtection();
        Functional.Result<bool, EpSdkError> StopProtection();
        Functional.Result<bool, EpSdkError> StopProtectionAsTrusted();
    }
}
