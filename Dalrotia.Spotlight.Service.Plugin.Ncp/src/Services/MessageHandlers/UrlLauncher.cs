/*
 * Launches a URI with the strategy that matches the requested mode, creating a fresh external or
 * internal strategy from its factory on each call. A mode with no strategy is logged as an error
 * and reported as false instead of throwing; otherwise the strategy's own result is returned.
 */
using System;
using System.Reactive;
using Dalrotia.Functional;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Foundation;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    [ExportEx(typeof(IUrlLauncher))]
    internal class UrlLauncher : IUrlLauncher
    {
        private readonly IFactory<IExternalUrlLaunchStrategy> _externalLauncherFactory;
        private readonly IFactory<IInternalUrlLaunchStrategy> _internalLauncherFactory;
        private readonly ILogger _logger = LoggerFactory.GetLogger<UrlLauncher>();

        public UrlLauncher(IFactory<IExternalUrlLaunchStrategy> externalLauncherFactory,
            IFactory<IInternalUrlLaunchStrategy> internalLauncherFactory)
        {
            _externalLauncherFactory = externalLauncherFactory;
            _internalLauncherFactory = internalLauncherFactory;
        }

        public bool TryLaunch(Uri uri, UrlLaunchMode mode)
        {
            return GetLauncher(mode)
                .Match(launcher => launcher.TryLaunch(uri),
                    () =>
                    {
                        _logger.Error("There is no url launcher for the mode: {Mode}", mode);
                        return false;
                    });
        }

        private Maybe<IUrlLaunchStrategy> GetLauncher(UrlLaunchMode mode)
        {
            switch (mode)
            {
                // Each call goes through the factory, so this class holds no strategy instance
                // between launches.
                case UrlLaunchMode.External: return Maybe.Some<IUrlLaunchStrategy>(_externalLauncherFactory.Create());
                case UrlLaunchMode.Internal: return Maybe.Some<IUrlLaunchStrategy>(_internalLauncherFactory.Create());
                // Any other enum value, including an undefined numeric one, gives None and so a
                // false launch.
                default: return Maybe.None;
            }
        }
    }
}
