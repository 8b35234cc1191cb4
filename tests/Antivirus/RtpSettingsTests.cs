using System.Collections.Generic;
using System.Threading;
using Dalrotia.EndpointProtection;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using DryIoc;
using Moq;
using Spotlight.Tests.EndpointProtection;
using Xunit;

namespace Spotlight.Tests.Antivirus
{
    /// <summary>
    /// The real-time protection settings the UI reads and writes through the settings service,
    /// kept by the engine's configurator on this machine's end of the engine pipe.
    /// </summary>
    [Collection(EngineCollection.Name)]
    public class RtpSettingsTests
    {
        [Fact]
        public void Extensions_restored_to_the_defaults_and_saved_again_by_the_UI_keep_one_dot()
        {
            var stored = new List<string> { ".EXE" };
            var configurator = new Mock<IRealTimeProtectionConfigurator>();
            configurator.Setup(c => c.GetDefaultFilteredFileExtensions()).Returns(new List<string> { ".DLL", ".EXE" });
            configurator.Setup(c => c.GetFilteredFileExtensions()).Returns(() => stored);
            configurator.Setup(c => c.SetFilteredFileExtensions(It.IsAny<List<string>>())).Callback<List<string>>(list => stored = list);
            using var engine = new Server(EppClient.PipeName);
            engine.Register(configurator.Object);
            engine.Start();
            using var container = AntivirusService.Compose(toolkitInstalled: true);
            ((IAsyncStartable)container.Resolve<IReconnectingClient>()).StartAsync(CancellationToken.None).Wait(10000);
            var settings = container.Resolve<ISettingsServiceHost>();

            var extensions = settings.Reset<List<string>>(new ResetSettingArgs("Rtp", "FileExtensions")).Value;
            extensions.Add("BAT");
            settings.SetSetting(new SetSettingArgs<List<string>> { SettingsProviderKey = "Rtp", Name = "FileExtensions", Value = extensions });

            Assert.Equal(new[] { ".DLL", ".EXE", ".BAT" }, stored);
        }
    }
}
