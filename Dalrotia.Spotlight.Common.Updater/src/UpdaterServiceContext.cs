/*
 * Runs a batch of updates either from a console session or as a Windows service, installing each
 * item with an installer from the injected factory. Run stores the update list and branches on
 * whether the environment is user-interactive. Console mode installs at once and prints progress.
 * Service mode hands this object to the service control manager, whose OnStart loads program
 * options, installs and then stops the service. Both paths read the list stored by Run, so Run
 * must come first.
 */
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using Dalrotia.Spotlight.Common.Updater.Installers;
using Dalrotia.Spotlight.Common.Updater.UpdateBridge;
using Dalrotia.Spotlight.Common.Updater.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;
using IEnvironment = Dalrotia.Spotlight.Common.Utils.IEnvironment;

namespace Dalrotia.Spotlight.Common.Updater
{
    public class UpdaterServiceContext : ServiceBase, IUpdaterServiceContext
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<UpdaterServiceContext>();
        private readonly IInstallerFactory _installerFactory;
        private readonly IEnvironment _environment;
        private readonly IProgramOptions _programOptions;
        private IEnumerable<UpdateInfo> _updateInfos;

        public UpdaterServiceContext(IInstallerFactory installerFactory, IEnvironment environment, IProgramOptions programOptions)
        {
            _installerFactory = installerFactory;
            _environment = environment;
            _programOptions = programOptions;
        }

        /// <summary>
        /// In service mode this call blocks inside ServiceBase.Run until the service has stopped.
        /// </summary>
        public void Run(IEnumerable<UpdateInfo> updateInfo)
        {
            _updateInfos = updateInfo;

            if (_environment.UserInteractive)
            {
                StartAsConsole();
            }
            else
            {
                Run(this);
            }
        }

        /// <inheritdoc />
        protected override void OnStart(string[] args)
        {
            _logger.Information("Starting updater service with args : {Arguments}", args);
            // Options are loaded from the service start arguments only here; the console path does
            // not call LoadFromArgs.
            _programOptions.LoadFromArgs(args);
            _logger.Information("Run mode: {RunMode}", _programOptions.RunMode);
            _logger.Information("Skip version check: {SkipVersionCheck}", _programOptions.SkipVersionCheck);
            
            if (_updateInfos.Any())
            {
                InstallUpdates();
            }
            else
            {
                _logger.Information("No update info available. stopping.");
            }
            // Stop is requested right after installing, so each service start performs a single
            // pass and ends.
            Stop();
        }

        /// <inheritdoc />
        protected override void OnStop()
        {
            _logger.Information("Updater service stopped.");
        }

        private void InstallUpdates()
        {
            foreach (var updateInfo in _updateInfos)
            {
                // A failed installer creation is logged and skipped, so the remaining updates
                // still run; exceptions from Execute are not caught here and end the loop.
                var maybeInstaller = _installerFactory.Create(updateInfo);
                maybeInstaller.Match(installer =>
                    {
                        installer.Execute();
                    },
                    () =>
                    {
                        _logger.Warning("Failed creating installer instance.");
                    });
            }
        }

        private void StartAsConsole()
        {
            if (_updateInfos.Any())
            {
                System.Console.WriteLine($"Starting updater for {_updateInfos.Count()} updates");
                InstallUpdates();
                System.Console.WriteLine("Updater finished");
            }
            else
            {
                System.Console.WriteLine($"No updateinfo available. Closing.");
            }
        }
    }
}
