using System;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.PrivacyProfile;
using Xunit;

namespace Spotlight.Tests.PluginInterfaces
{
    // A privacy rule is safe when the recommended or the enhanced profile turns it on; the service
    // level (PrivacyPal/PrivacyProfileTests) applies the rules.
    public class TuningRuleTests
    {
        [Fact]
        public void ProfileLevel_NotSetYet_Throws_AndIsSafeReadsTheProfiles()
        {
            var rule = new TuningRule();
            Assert.Throws<InvalidOperationException>(() => rule.IsSafe);

            rule.SetEnabledInProfile(PrivacyLevel.Recommended, false);
            rule.SetEnabledInProfile(PrivacyLevel.Enhanced, true);
            Assert.True(rule.IsSafe);
        }
    }
}
