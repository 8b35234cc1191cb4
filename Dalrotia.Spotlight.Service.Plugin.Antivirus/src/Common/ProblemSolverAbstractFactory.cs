/*
 * Chooses the problem solver implementation from the protection SDK install state, which is
 * checked on every Create call. With the SDK, a new EndpointProtectionProblemSolver is built from
 * the antivirus module service host and the task runner. Without it, the legacy factory builds
 * one. Only the legacy factory is Lazy, so the other dependencies are resolved with this class.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EpModules;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    /// This class is responsible for creating the instance of the IProblemSolver
    /// instance based on the state of the SDK
    /// </summary>
    public class ProblemSolverAbstractFactory
    {
        private readonly IAntivirusModuleServiceHost _antivirusModuleService;
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly ITaskRunner _taskRunner;
        /// <summary>
        /// Lazy so the legacy factory is resolved only when the SDK is absent.
        /// </summary>
        private readonly Lazy<ILegacyProblemSolverFactory> _legacyProblemSolverFactory;

        public ProblemSolverAbstractFactory(IAntivirusModuleServiceHost antivirusModuleService, 
            [DependencyName(nameof(IEndpointProtectionInfo))] IEndpointProtectionInfo endpointProtectionInfo,
            ITaskRunner taskRunner, Lazy<ILegacyProblemSolverFactory> legacyProblemSolverFactory)
        {
            _antivirusModuleService = antivirusModuleService;
            _endpointProtectionInfo = endpointProtectionInfo;
            _taskRunner = taskRunner;
            _legacyProblemSolverFactory = legacyProblemSolverFactory;
        }

        /// <summary>
        /// See <see cref="ProblemSolverAbstractFactory"/> in class description.
        /// </summary>
        [ExportEx()]
        public IProblemSolver Create()
        {
            if (!_endpointProtectionInfo.IsProtectionSdkInstalled)
            {
                return _legacyProblemSolverFactory.Value.Create();
            }

            // Each call creates a new solver, but all of them share the module service host and
            // task runner injected into this factory.
            IProblemSolver epModuleProcessor = new EndpointProtectionProblemSolver(_antivirusModuleService, _taskRunner);

            return epModuleProcessor;
        }
    }
}
