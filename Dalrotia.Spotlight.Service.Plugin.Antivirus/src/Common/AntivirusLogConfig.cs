/*
 * Reads and writes the endpoint protection SDK's log level and maximum log file size through a
 * configurator that is resolved lazily, turning each Result into a plain value. Failures are
 * logged and replaced by fallbacks: Off for the level, 10 for the size, and false for both
 * setters. Sizes are megabytes on this side and bytes on the SDK side.
 */
using System;
using DryIocAttributes;
using Serilog;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    [ExportEx(typeof(IAntivirusLogConfig))]
    internal sealed class AntivirusLogConfig : IAntivirusLogConfig
    {
        private readonly Lazy<IEpSdkConfiguratorApi> _epSdkConfiguratorApi;

        private readonly ILogger _logger = LoggerFactory.GetLogger<AntivirusLogConfig>(Component.Antivirus);

        public AntivirusLogConfig(Lazy<IEpSdkConfiguratorApi> epSdkConfiguratorApi)
        {
            _epSdkConfiguratorApi = epSdkConfiguratorApi;
        }

        public AntivirusLogLevel GetConfigLevel()
        {
            Result<AntivirusLogLevel, EpSdkError> result = _epSdkConfiguratorApi.Value.GetLogLevel();
            return result.Match(level => level, error =>
            {
                error.Log(_logger, "Failed to get log level.");
                return AntivirusLogLevel.Off;
            });
        }

        public bool SetConfigLevel(AntivirusLogLevel level)
        {
            Result<bool, EpSdkError> result = _epSdkConfiguratorApi.Value.SetLogLevel(level);
            return result.Match(success => true, error =>
            {
                error.Log(_logger, "Failed to set log level.");
                return false;
            });
        }

        public ushort GetLogSize()
        {
            Result<ulong, EpSdkError> result = _epSdkConfiguratorApi.Value.GetLogMaxFileSize();

            // Converts bytes to whole megabytes by integer division, so 15728640 bytes gives 15
            // and any remainder below one megabyte is dropped.
            return result.Match<ushort>(size => (ushort) (size / 1048576ul), error =>
            {
                error.Log(_logger, "Failed to get log file size.");
                return 10;
            });
        }

        public bool SetLogSize(ushort size)
        {
            // Turns megabytes into bytes by multiplying twice by 1024 in ulong arithmetic, so 10
            // gives 10485760; even the ushort maximum of 65535 stays far inside the ulong range.
            Result<bool, EpSdkError> result = _epSdkConfiguratorApi.Value.SetLogMaxFileSize(size * 1024ul * 1024ul);
            return result.Match(success => true, error =>
            {
                error.Log(_logger, "Failed to set log file size.");
                return false;
            });
        }
    }
}
