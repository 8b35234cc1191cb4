/*
 * Creates updater service contexts and is registered with the dependency-injection container as
 * IUpdaterServiceContextFactory through the ExportEx attribute.
 */
using Dalrotia.Spotlight.Common.Updater.Installers;
using DryIocAttributes;
using IEnvironment = Dalrotia.Spotlight.Common.Utils.IEnvironment;

namespace Dalrotia.Spotlight.Common.Updater
{
    /// <inheritdoc cref="IUpdaterServiceContextFactory"/>
    [ExportEx(typeof(IUpdaterServiceContextFactory))]
    public class UpdaterServiceContextFactory : IUpdaterServiceContextFactory
    {
        private readonly IInstallerFactory _installerFactory;
        private readonly IEnvironment _environment;
        private readonly Utils.IProgramOptions _programOptions;

        public UpdaterServiceContextFactory(IInstallerFactory installerFactory, IEnvironment environment,  Utils.IProgramOptions programOptions)
        {   
            _installerFactory = installerFactory;
            _environment = environment;
            _programOptions = programOptions;
        }

        /// <inheritdoc />
        public IUpdaterServiceContext Create()
        {
            // Each call builds a new context; all contexts from one factory share the same three
            // injected objects.
            return new UpdaterServiceContext(_installerFactory, _environment, _programOptions);
        }
    }
}
