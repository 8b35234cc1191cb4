using System;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Services
{
    /// <summary>
    /// Represents a client web service for <see cref="IPrivacyProfileServiceClient"/>.
    /// </summary>
    /// <seealso cref="IPrivacyProfileServiceClient" />
    /// <seealso cref="ClientBaseService" />
    [ExportEx(typeof(IPrivacyProfileServiceClient))]
    public class ClientPrivacyProfileService : ClientBaseService, IPrivacyProfileServiceClient
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClientPrivacyProfileService"/> class.
        /// </summary>
        /// <param name="communicationService">The communication service.</param>
        public ClientPrivacyProfileService(IClientCommunicationService communicationService)
            : base(communicationService)
        {
        }

        /// <summary>
        /// Hosts the service type.
        /// </summary>
        protected override Type HostServiceType => typeof(IPrivacyProfileServiceHost);

        /// <inheritdoc />
        public DefaultResponse Apply(PrivacyProfileApplyArgs args)
            => SendCommand<DefaultResponse>(args, nameof(Apply));

        /// <inheritdoc />
        public DefaultResponse ReapplyCurrentProfile()
            => SendCommand<DefaultResponse>(nameof(ReapplyCurrentProfile));

        /// <inheritdoc />
        public DefaultResponse Synchronize(PrivacyProfileSynchArgs args)
            => SendCommand<DefaultResponse>(args, nameof(Synchronize));

        /// <inheritdoc />
        public PrivacyProfileCheckResponse Check(PrivacyProfileCheckArgs args)
            => SendCommand<PrivacyProfileCheckResponse>(args, nameof(Check));

        /// <inheritdoc />
        public PrivacyProfileGetCurrentLevelResponse GetCurrentLevel()
            => SendCommand<PrivacyProfileGetCurrentLevelResponse>(nameof(GetCurrentLevel));

        /// <inheritdoc />
        public PrivacyProfilesGetProfilesResponse GetAvailableProfiles(PrivacyProfileCheckArgs args)
            => SendCommand<PrivacyProfilesGetProfilesResponse>(args, nameof(GetAvailableProfiles));

        /// <inheritdoc />
        public PrivacyCompareCurrentLevelResponse CompareCurrentLevel(PrivacyProfileLevelArgs args)
            => SendCommand<PrivacyCompareCurrentLevelResponse>(args, nameof(CompareCurrentLevel));

        /// <inheritdoc />
        public PrivacyProfileGetStatusResponse GetStatus(PrivacyProfileStatusArgs args)
            => SendCommand<PrivacyProfileGetStatusResponse>(args, nameof(GetStatus));

        /// <inheritdoc />
        public PrivacyProfileGetSettingsResponse GetSettings(PrivacyProfileGetSettingsArgs args)
            => SendCommand<PrivacyProfileGetSettingsResponse>(args, nameof(GetSettings));

        /// <inheritdoc />
        public event EventHandler<DefaultArgs> ApplyFinished;

        /// <inheritdoc />
        public event EventHandler<PrivacyProfileCheckDoneArgs> CheckFinished;
    }
}
