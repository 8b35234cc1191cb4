/*
 * Registers one factory for dependency injection whose two methods both return the same
 * AntivirusModulesStatus. That instance is built lazily on the first call to either method, so its
 * constructor, which starts the resource provider, runs once and no earlier. Lazy's default
 * thread-safety mode keeps that to a single construction even when the first calls happen
 * concurrently.
 */
using System;
using DryIocAttributes;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Updater;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Service.ConnectServicesClient;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Acp;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.Antivirus
{
    [ExportEx(typeof(IAntivirusModulesStatusFactory))]
    public class AntivirusModulesStatusFactory : IAntivirusModulesStatusFactory
    {
        private readonly Lazy<AntivirusModulesStatus> _antivirusModulesStatus;

        public AntivirusModulesStatusFactory(IExtendedAcpMessageBroker acpMessageBroker, IGlobalSettings settings, ILicenseFeatureProvider licenseFeatureProvider)
        {
            _antivirusModulesStatus = new Lazy<AntivirusModulesStatus>(() => new AntivirusModulesStatus(acpMessageBroker, settings, licenseFeatureProvider));
        }

        public IProtectionModulesStatus CreateStatus() => _antivirusModulesStatus.Value;

        public IAntivirusUpdater CreateUpdater() => _antivirusModulesStatus.Value;
    }
}
