/*
 * Chooses which URL type to open for a given URL source. Four sources have an alternative type in
 * MapAvPro, which is used only when the staging service says the setup-report operation can run.
 * Otherwise, and for every other source, the switch in Map decides, returning Unknown for any
 * source it does not list.
 */
using System.Collections.Generic;
using DryIocAttributes;

using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Staging;
using Dalrotia.Spotlight.UI.Common.Url;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    [ExportEx(typeof(IUrlSourceToTypeConverter))]
    public class UrlSourceToTypeConverter : IUrlSourceToTypeConverter
    {
        private readonly IStagingServiceClient _stagingService;

        /// <summary>
        /// Only these four sources cause the staging service to be queried.
        /// </summary>
        private static readonly IDictionary<UrlSource, UrlType> MapAvPro = new Dictionary<UrlSource, UrlType>()
        {
            { UrlSource.GeneralSettings, UrlType.Avpro_Settings_PopUpSettingsPage },
            { UrlSource.Upgrade, UrlType.Avpro_MyProfile_Plans },
            { UrlSource.ActivationFirst, UrlType.Avpro_MyProfile_Plans },
            { UrlSource.PremiumHints, UrlType.Avpro_ProactiveNotifications_ProactiveNotification_PremiumHints }
        };

        public UrlSourceToTypeConverter(IStagingServiceClient stagingService)
        {
            _stagingService = stagingService;
        }

        public UrlType Convert(UrlSource source)
        {
            // The dictionary lookup comes first, and || stops evaluating once it is true, so the
            // staging call is made only for sources in MapAvPro. For example, Upgrade with a
            // passing staging check gives Avpro_MyProfile_Plans. With a failing check, Upgrade has
            // no case in Map and so gives Unknown; PremiumHints behaves the same way.
            if (!MapAvPro.TryGetValue(source, out UrlType avProType) || !CanApplyAvProUrlType())
            {
                return Map(source);
            }

            return avProType;
        }

        /// <summary>
        /// This is queried on each Convert call for a mapped source, and the answer is not cached.
        /// It needs both a Success response and CanRun, so a response without Success counts as
        /// false.
        /// </summary>
        private bool CanApplyAvProUrlType()
        {
            StagingCanRunResponse response = _stagingService.CanRun(
                new StagingCanRunArgs { Operation = StagingOperation.StagingOperationSetupReport });

            return response.Response == EResponse.Success &&
                   response.CanRun;
        }

        /// <summary>
        /// GeneralSettings and ActivationFirst reach this switch only when the staging check fails
        /// or is not met; in that case they get their Private_ types.
        /// </summary>
        private static UrlType Map(UrlSource source)
        {
            switch (source)
            {
                case UrlSource.InProgressScreen:
                    return UrlType.Interception_ConnectionInterceptionDialogTeaser;
                case UrlSource.Welcome:
                    return UrlType.Private_Settings_PopUpSettingsPage;
                case UrlSource.Activation:
                    return UrlType.Private_Activation_Home;
                case UrlSource.GeneralSettings:
                    return UrlType.Private_Settings_GeneralSettings;
                case UrlSource.PaidFeature:
                    return UrlType.Private_Highlights_PaidHighlight;
                case UrlSource.ActivationFirst:
                    return UrlType.Private_Plans_Pop_UpPlansList;
                case UrlSource.MyPlan:
                    return UrlType.Private_MyPlans_PlanList;
                case UrlSource.RemoteManagement:
                    return UrlType.Private_RemoteManagement_PremiumFunction;
                case UrlSource.ProactiveNotification:
                    return UrlType.Private_ProactiveNotifications_ProactiveNotification;
                default:
                    return UrlType.Unknown;
            }
        }
    }
}
