using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Moq;
using Xunit;

namespace Spotlight.Tests.UiViewModels
{
    public class CommandLineArgsTests
    {
        private static CommandLineArgs Args(params string[] arguments)
        {
            var environment = new Mock<IEnvironment>();
            environment.Setup(e => e.GetCommandLineArgs()).Returns(arguments);
            return new CommandLineArgs(environment.Object);
        }

        [Fact]
        public void Switches_MatchExactly_AndActionsAreTheKnownOnes()
        {
            var args = Args(@"C:\App.exe", "/showAfterInstallPage", "/StartSmartScan", "/ShownAtLogon");

            Assert.True(args.IsShowAfterInstallPage());
            Assert.False(args.IsShownAtLogon());
            Assert.Equal(new[] { CommandLineActionId.StartSmartScan }, args.GetActions());
        }

        [Fact]
        public void ParameterValue_FirstMatchIgnoringCase_KeepsEverythingAfterTheFirstEquals()
        {
            var args = Args(@"C:\App.exe", "/SOURCE=tray=icon", "/source=second", "/sourceVariant=");

            Assert.Equal("tray=icon", args.GetParameterValue(CommandLineArg.source, "none"));
            Assert.Equal(string.Empty, args.GetParameterValue(CommandLineArg.sourceVariant, "none"));
            Assert.Equal("none", args.GetParameterValue(CommandLineArg.systrayIconIdentifier, "none"));
        }
    }
}
