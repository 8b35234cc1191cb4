using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using DryIoc;
using Xunit;

namespace Spotlight.Tests.UiCommon
{
    public class CommandLineTests
    {
        [Fact]
        public void Descriptors_AreTheKnownSwitches_WithEverythingAfterTheFirstEqualsAsParameter()
        {
            var descriptors = CommandLineActionDescriptor.FromArguments(new[]
            {
                @"C:\Program Files\App.exe", "/startsmartscan", "/OpenUrl=https://x.test/?a=b", "/NoSuchAction=1", "ShowPlans"
            }).ToArray();

            Assert.Equal(new[] { CommandLineActionId.StartSmartScan, CommandLineActionId.OpenUrl }, descriptors.Select(d => d.CommandLineActionId).ToArray());
            Assert.Equal(new[] { null, "https://x.test/?a=b" }, descriptors.Select(d => d.Parameter));

            var forwarded = CommandLineActionDescriptor.FromMessage("/ShowVpnPage  /ShowSettings=privacy").ToArray();
            Assert.Equal(new[] { CommandLineActionId.ShowVpnPage, CommandLineActionId.ShowSettings }, forwarded.Select(d => d.CommandLineActionId).ToArray());
            Assert.Equal("privacy", forwarded[1].Parameter);
        }

        [Fact]
        public void AppCommandParameter_IsTheCommandBeforeTheFirstQuestionMark_WithTheNamedQueryValuesAsOptions()
        {
            var parameter = new AppCommandParameterParser().Parse("vpn_traffic?source=Ui&monthly");

            Assert.Equal("vpn_traffic", parameter.Command);
            Assert.Equal(new Dictionary<string, string> { ["source"] = "Ui" }, parameter.Options);
        }

        [Fact]
        public async Task Dispatcher_HandsTheParameterToEveryActionWithTheId()
        {
            var vpn = new RecordingAction(CommandLineActionId.ShowVpnPage);
            var vpnToo = new RecordingAction(CommandLineActionId.ShowVpnPage);
            var plans = new RecordingAction(CommandLineActionId.ShowPlans);
            var dispatcher = new CommandLineActionDispatcher(new LazyEnumerable<ICommandLineAction>(new[] { vpn, vpnToo, plans }));

            Assert.Equal(new[] { CommandLineActionId.ShowVpnPage, CommandLineActionId.ShowPlans }, dispatcher.GetAvailableActions());

            await dispatcher.DispatchAsync(new CommandLineActionDescriptor(CommandLineActionId.ShowVpnPage, "connect"));
            Assert.Equal(new[] { "connect" }, vpn.Parameters);
            Assert.Equal(new[] { "connect" }, vpnToo.Parameters);
            Assert.Empty(plans.Parameters);
        }

        private class RecordingAction : ICommandLineAction
        {
            public RecordingAction(CommandLineActionId actionId) => ActionId = actionId;

            public readonly List<string> Parameters = new List<string>();

            public CommandLineActionId ActionId { get; }

            public Task ExecuteAsync(string parameter)
            {
                Parameters.Add(parameter);
                return Task.CompletedTask;
            }
        }
    }
}
