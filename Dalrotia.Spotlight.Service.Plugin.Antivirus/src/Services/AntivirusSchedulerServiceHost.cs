/*
 * Tells a client process whether creating an antivirus scheduler job requires a password, by
 * reading the CreateJob password-protection setting from the antivirus configuration.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Services
{
    [ExportEx(typeof(IAntivirusSchedulerServiceHost))]
    public class AntivirusSchedulerServiceHost : HostBaseService, IAntivirusSchedulerServiceHost
    {
        private readonly IAntivirusConfiguration _antivirusConfiguration;

        public AntivirusSchedulerServiceHost(
            IHostCommunicationService communicationService,
            IAntivirusConfiguration antivirusConfiguration) : base(communicationService)
        {
            _antivirusConfiguration = antivirusConfiguration;
        }

        protected override Type ClientServiceType => typeof(IAntivirusSchedulerServiceClient);

        public PasswordProtectedResponse IsPasswordProtected()
        {
            // Always queries the CreateJob area; only the IsPwdProtected flag of the returned
            // settings is passed on.
            var settings = _antivirusConfiguration.GetPasswordProtection(AntivirusPwdProtected.CreateJob);

            return new PasswordProtectedResponse()
            {
                IsPasswordProtected = settings.IsPwdProtected
            };
        }
    }
}
