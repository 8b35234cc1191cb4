using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using DryIoc;
using Xunit;

namespace Spotlight.Tests.Antivirus
{
    public class SnoozeTests
    {
        [Fact]
        public void A_module_snoozed_until_the_next_session_comes_back_on_then_and_a_timed_one_waits()
        {
            using var container = AntivirusService.Compose(toolkitInstalled: false);
            var timer = container.Resolve<IAntivirusModuleEnableTimer>();
            var turnedOn = new List<(AntivirusModule, AntivirusModuleStatus, AntivirusActionSource)>();
            timer.GetStatus += (sender, args) => new GetStatusResponse { Status = AntivirusModuleStatus.Disabled };
            timer.SetStatus += (sender, args) =>
            {
                turnedOn.Add((args.Module, args.Status, args.Source));
                return DefaultResponse.Ok;
            };

            timer.Add(AntivirusModule.WebGuard, TimeSpan.MinValue);
            timer.Add(AntivirusModule.MailGuard, TimeSpan.FromHours(1));
            timer.SessionChanged();
            timer.SessionChanged();
            timer.Remove(AntivirusModule.MailGuard);
            timer.Stop();

            Assert.Equal(new[] { (AntivirusModule.WebGuard, AntivirusModuleStatus.Enabled, AntivirusActionSource.ApplicationTimer) }, turnedOn);
        }
    }
}
