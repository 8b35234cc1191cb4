using System;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Moq;
using Xunit;

namespace Spotlight.Tests.ServiceCoreInterface
{
    // The service's global settings as its parts hold them (IGlobalSettings, and the same object as
    // IReadOnlyGlobalSettings), over the registry storage the service gives them (Mono emulates
    // the registry per user).
    public class GlobalSettingsTests : IDisposable
    {
        private readonly string _root = @"HKEY_CURRENT_USER\Software\SpotlightTests\" + Guid.NewGuid().ToString("N");
        // Run as root, Mono reports the system account, so the registry asks for the active user's
        // session (WTS, Windows-only) to redirect HKEY_CURRENT_USER; here there is none.
        private readonly Registry _registry = new Registry(Mock.Of<IImpersonate>());

        public void Dispose() => _registry.DeleteKey(null, _root);

        [Fact]
        public void WrittenValues_ReadBackThroughBothInterfaces_UntilDeleted()
        {
            IGlobalSettings settings = new GlobalSettings(new DirectAccessRegistryStorage(_registry, _root));
            IReadOnlyGlobalSettings readOnly = settings;
            var check = new byte[] { 1, 2, 3, 250 };

            Assert.True(settings.Write(SettingsSections.StealthSection, "DatabaseCheck", check));
            Assert.True(settings.Write(SettingsSections.General, "LastRun", new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc)));

            Assert.Equal(check, settings.Read(SettingsSections.StealthSection, "DatabaseCheck", new byte[2]));
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), readOnly.Read<DateTime>(SettingsSections.General, "LastRun").ValueOr(DateTime.MinValue));
            Assert.False(settings.Read<string>(SettingsSections.General, "Missing").HasValue());

            Assert.True(settings.Delete(SettingsSections.General, "LastRun"));
            Assert.False(readOnly.Read<DateTime>(SettingsSections.General, "LastRun").HasValue());
            Assert.Equal(2, settings.Read(SettingsSections.StealthSection, "Other", new byte[2]).Length);
        }

        [Fact]
        public void UnreadableValue_GivesDefault_AndNullableReadsAreRefused()
        {
            IGlobalSettings settings = new GlobalSettings(new DirectAccessRegistryStorage(_registry, _root));
            settings.Write(SettingsSections.General, "Count", "not a number");

            Assert.Equal(5, settings.Read(SettingsSections.General, "Count", 5));
            Assert.False(settings.Read<int>(SettingsSections.General, "Count").HasValue());
            Assert.Throws<InvalidOperationException>(() => settings.Read<int?>(SettingsSections.General, "Count"));
        }
    }
}
