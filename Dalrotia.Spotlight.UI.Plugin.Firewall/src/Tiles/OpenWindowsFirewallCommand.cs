/*
 * Command that opens the system firewall control panel applet without waiting for it. It then
 * polls on the given scheduler for a window whose title is one of the known localized firewall
 * titles.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.UI.Common.WinApi;
using DryIocAttributes;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.Tiles
{
    internal sealed class OpenWindowsFirewallCommand : DelegateCommand, IOpenWindowsFirewallCommand
    {
        private static readonly string[] FirewallTitles = new[]
            {"Windows Firewall", "Windows Defender Firewall", "Windows-Firewall"};

        public OpenWindowsFirewallCommand(IProcessStarter processStarter, IWindowApiFacade winApi, IScheduler scheduler)
            : base(() =>
            {
                var controlApp = Path.Combine(Environment.SystemDirectory, "control.exe");
                processStarter.StartAndForget(controlApp, "/NAME Microsoft.WindowsFirewall");

                // Polls every 0.25 s at most 20 times, about 5 s in all. TakeUntil stops after the
                // first true result from SwitchToFirstFound, and Publish().Connect() starts the
                // sequence without a subscriber.
                Observable.Interval(TimeSpan.FromSeconds(0.25), scheduler)
                    .Take(20)
                    .Select(_ => winApi.SwitchToFirstFound(FirewallTitles))
                    .TakeUntil(x => x)
                    .Publish()
                    .Connect();
            })
        {
        }
    }
}
