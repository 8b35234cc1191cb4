/*
 * Holds when global settings have no LastResolve timestamp in the UserRecommendations section; the
 * null default makes an absent key count as never resolved.
 */
using System;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.StartPage.Conditions
{
    [Export(typeof(IResolveNeverStartedCondition))]
    internal class ResolveNeverStartedCondition : IResolveNeverStartedCondition
    {
        private readonly IGlobalSettings _globalSettings;

        public ResolveNeverStartedCondition(IGlobalSettings globalSettings)
        {
            _globalSettings = globalSettings;
        }

        public bool IsMet()
        {
            // Any stored date makes this false, however old it is; the age check lives in
            // ResolveNotPerformedDuringPast30DaysCondition.
            return _globalSettings.Read<DateTime?>(SettingsSections.UserRecommendations, "LastResolve", null) ==
                   null;
        }
    }
}
