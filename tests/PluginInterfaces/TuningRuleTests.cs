using System;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.PrivacyProfile;
using Xunit;

namespace Spotlight.Tests.PluginInterfaces
{
    // A privacy rule is on when every component holds its on value; applying the rule switches
    // the components to the wanted state and records what was reached.
    public class TuningRuleTests
    {
        private sealed class Setting : TuningRuleComponent
        {
            public string Value;
            public override void Initialize(string[] ruleData) { }
            public override string GetCurrentValue() => Value;
            public override bool TurnOn() { Value = OnValue; return true; }
            public override bool TurnOff() { Value = OffValue; return true; }
        }

        private static TuningRule Rule(params Setting[] settings)
        {
            var rule = new TuningRule();
            rule.Components.AddRange(settings);
            return rule;
        }

        [Fact]
        public void Apply_SwitchesComponentsToTheWantedState_AndCurrentFollows()
        {
            var telemetry = new Setting { OnValue = "0", OffValue = "1", Value = "1" };
            var ads = new Setting { OnValue = "0", OffValue = "1", Value = "0" };
            var rule = Rule(telemetry, ads);
            Assert.False(rule.IsEnabled(PrivacyLevel.Current));

            rule.IsEnabledNew = true;
            Assert.True(rule.Apply(PrivacyLevel.CurrentChanged));

            Assert.Equal("0", telemetry.Value);
            Assert.True(rule.IsEnabled(PrivacyLevel.Current));
            Assert.True(rule.IsEnabled(PrivacyLevel.Custom));
        }

        [Fact]
        public void Apply_InWantedStateAlready_ChangesNothing()
        {
            var setting = new Setting { OnValue = "0", OffValue = "1", Value = "0" };
            var rule = Rule(setting);
            rule.IsEnabled(PrivacyLevel.Current);
            rule.IsEnabledNew = true;

            Assert.False(rule.Apply(PrivacyLevel.Current));
            Assert.Equal("0", setting.Value);
        }

        [Fact]
        public void ProfileLevel_NotSetYet_Throws_AndIsSafeReadsTheProfiles()
        {
            var rule = Rule();
            Assert.Throws<InvalidOperationException>(() => rule.IsSafe);

            rule.SetEnabledInProfile(PrivacyLevel.Recommended, false);
            rule.SetEnabledInProfile(PrivacyLevel.Enhanced, true);
            Assert.True(rule.IsSafe);
        }
    }
}
