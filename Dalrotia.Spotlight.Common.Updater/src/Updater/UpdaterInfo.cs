/*
 * Reports the version of the running process's main executable, read once on first access and
 * cached for the object's lifetime. If the main module can't be obtained, the failure is logged
 * and the version is None.
 */
using System;
using System.Diagnostics;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Updater.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Common.Updater.Updater
{
    [ExportEx(typeof(IUpdaterInfo))]
    internal sealed class UpdaterInfo : IUpdaterInfo
    {
        private readonly IVersionExtractor _versionExtractor;
        private readonly Lazy<Maybe<Version>> _version;
        private readonly ILogger _logger = LoggerFactory.GetLogger<UpdaterInfo>();

        public UpdaterInfo(IVersionExtractor versionExtractor)
        {
            _versionExtractor = versionExtractor;
            // Lazy defers the process query until Version is first read. Later reads return the
            // same cached result, including a cached None.
            _version = new Lazy<Maybe<Version>>(GetUpdaterVersion);
        }

        public Maybe<Version> Version => _version.Value;

        private Maybe<Version> GetUpdaterVersion()
        {
            var mainModule = GetMainModule();
            return mainModule.Select(_versionExtractor.GetVersion);
        }

        private Maybe<ProcessModule> GetMainModule()
        {
            try
            {
                return Process.GetCurrentProcess().MainModule;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to get main module");
                return Maybe<ProcessModule>.None;
            }
        }
    }
}
