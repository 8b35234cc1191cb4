using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Xunit;

namespace Spotlight.Tests.PluginInterfaces
{
    // The values the antivirus plug-in reports in telemetry and logs: module names, snooze
    // lengths, blocked domains and the log level of an engine error.
    public class AntivirusHelpersTests
    {
        private sealed class Collector : ILogEventSink
        {
            public readonly List<LogEventLevel> Levels = new List<LogEventLevel>();
            public void Emit(LogEvent logEvent) => Levels.Add(logEvent.Level);
        }

        [Fact]
        public void ModulesAreReportedUnderTheTelemetryNames_OthersAsUnknown()
        {
            Assert.Equal("system_protection", AntivirusModule.Guard.ToTelemetryModuleType().ToString());
            Assert.Equal("ransomware_protection", AntivirusModule.ExtendedRansomware.ToTelemetryModuleType().ToString());
            Assert.Equal(ProtectionModuleType.unknown, AntivirusModule.ApcPlus.ToTelemetryModuleType());
        }

        [Fact]
        public void SnoozeLength_TenMinutesAndHoursHaveTheirOwnValues_NoSnoozeIsEmpty()
        {
            Assert.Equal("system_protection_off_10_minutes", SnoozeDurationConverter.ToTelemetryValue(TimeSpan.FromMinutes(10)));
            Assert.Equal("system_protection_off_4_hours", SnoozeDurationConverter.ToTelemetryValue(TimeSpan.FromHours(4)));
            Assert.Equal(string.Empty, SnoozeDurationConverter.ToTelemetryValue(TimeSpan.Zero));
        }

        [Fact]
        public void Domain_IsTheHost_OrTheTextBeforeTheFirstSlash()
        {
            Assert.Equal("www.example.com", NetProtectionHelper.GetDomain("https://WWW.Example.com/a?b=1"));
            Assert.Equal("example.com", NetProtectionHelper.GetDomain("Example.com/path/x"));
            Assert.Equal(string.Empty, NetProtectionHelper.GetDomain("  "));
        }

        [Fact]
        public void EngineError_IsLoggedAtTheLevelItsCodeCalls()
        {
            var collector = new Collector();
            var logger = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.Sink(collector).CreateLogger();

            new EpSdkError(ReturnCode.OperationCanceledByUser, "cancelled").Log(logger, "scan");
            new EpSdkError(ReturnCode.ServiceNotAvailable, "down").Log(logger, "scan");
            new EpSdkError(ReturnCode.NotConnected, "no pipe").Log(logger, "scan");

            Assert.Equal(new[] { LogEventLevel.Information, LogEventLevel.Warning, LogEventLevel.Error }, collector.Levels.ToArray());
        }
    }
}
