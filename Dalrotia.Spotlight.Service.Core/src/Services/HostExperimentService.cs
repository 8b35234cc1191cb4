/*
 * Answers experiment queries from clients by combining the provider's experiments with the single
 * locally active experiment. IsParticipantOf is true when either the provider or the local
 * experiment matches the requested id and group. GetExperiments adds the local experiment to the
 * provider's list only when that experiment has an id. Both methods set a success response code on
 * what they return.
 */
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Experiments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Service.Core.Experiments;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Core.Services
{
    [ExportEx(typeof(IExperimentServiceHost))]
    [ExportEx(typeof(IExperimentServiceBase))]
    public class HostExperimentService : HostBaseService, IExperimentServiceHost
    {
        private readonly INcpExperimentsProvider _experimentsProvider;
        private readonly IActiveExperiment _activeExperiment;

        protected override Type ClientServiceType => typeof(IExperimentServiceClient);

        public HostExperimentService(IHostCommunicationService communicationService, 
            INcpExperimentsProvider experimentsProvider,
            IActiveExperiment activeExperiment) : base(communicationService)
        {
            _experimentsProvider = experimentsProvider;
            _activeExperiment = activeExperiment;
        }

        public DefaultResponse<bool> IsParticipantOf(ExperimentArgs args)
        {
            return new DefaultResponse<bool>
            {
                Response = Common.Interface.Response.EResponse.RESPONSE_SUCCESS,
                Data = _experimentsProvider.IsParticipantOf(args.Id, args.Group) || IsParticipantOfLocalExperiment(args.Id, args.Group)
            };
        }

        public GetExperimentsResponse GetExperiments()
        {
            var experimentList = _experimentsProvider.GetExperiments();
            // A null or empty local id means no local experiment is active, so the provider's list
            // is returned unchanged.
            if (!string.IsNullOrEmpty(_activeExperiment.Id))
            {
                experimentList.Add(new Experiment
                {
                    Id = _activeExperiment.Id,
                    Group = _activeExperiment.Group
                });
            }

            return new GetExperimentsResponse
            {
                Response = Common.Interface.Response.EResponse.RESPONSE_SUCCESS,
                Experiments = experimentList
            };
        }

        private bool IsParticipantOfLocalExperiment(string experimentId, string experimentGroup)
        {
            // With no local id there is nothing to match, so false is returned before the group is
            // read.
            var localId = _activeExperiment.Id;
            if (string.IsNullOrEmpty(localId))
            {
                return false;
            }

            var localGroup = _activeExperiment.Group;
            // A caller that gives no group matches the local experiment on id alone. For example,
            // an id of "exp" with a null group matches a local experiment "EXP" in group "B",
            // because both comparisons ignore case.
            if (!string.IsNullOrEmpty(experimentGroup))
            {
                return localId.Equals(experimentId, StringComparison.OrdinalIgnoreCase) &&
                       localGroup.Equals(experimentGroup, StringComparison.OrdinalIgnoreCase);
            }

            return localId.Equals(experimentId, StringComparison.OrdinalIgnoreCase);
        }
    }
}
