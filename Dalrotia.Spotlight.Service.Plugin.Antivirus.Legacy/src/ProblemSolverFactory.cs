/*
 * DryIoc registers this class as the ILegacyProblemSolverFactory; it builds ProblemSolver
 * instances from the four dependencies injected into it.
 */
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using DryIocAttributes;
using Dalrotia.Acp;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Legacy
{
    [ExportEx(typeof(ILegacyProblemSolverFactory))]
    public class ProblemSolverFactory : ILegacyProblemSolverFactory
    {
        private readonly IAcpMessageBroker _acpMessageBroker;

        private readonly IServicesBackend _servicesBackend;

        private readonly IRegistry _registry;

        private readonly ITelemetryServiceHost _telemetryService;

        public ProblemSolverFactory(IAcpMessageBroker acpMessageBroker, IServicesBackend servicesBackend,
            IRegistry registry, ITelemetryServiceHost telemetryService)
        {
            _acpMessageBroker = acpMessageBroker;
            _servicesBackend = servicesBackend;
            _registry = registry;
            _telemetryService = telemetryService;
        }

        /// <summary>
        /// Each call returns a new ProblemSolver, but every instance shares the same broker,
        /// services backend, registry and telemetry objects held by this factory, so state kept in
        /// those objects is common to all solvers.
        /// </summary>
        public IProblemSolver Create()
        {
            return new ProblemSolver(_acpMessageBroker, _servicesBackend, _registry, _telemetryService);
        }
    }
}
