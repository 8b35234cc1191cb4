/*
 * Answers whether this installation takes part in an experiment by reading the whole Experiment
 * collection from the database on every check. The one-argument check delegates to the
 * two-argument one with no group. Both compare the id, and the group when one is given,
 * case-insensitively.
 */
using DryIocAttributes;
using Serilog;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Database;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.Service.Core.Experiments
{
    [ExportEx(typeof(INcpExperimentsProvider))]
    public class NcpExperimentsProvider : INcpExperimentsProvider
    {
        private const string NcpExperimentsDbName = "NcpExperiments";
        private readonly ILogger _logger = LoggerFactory.GetLogger<NcpExperimentsProvider>();

        private readonly IDatabaseService _databaseService;

        public NcpExperimentsProvider(IDatabaseService databaseService)
        {
            _databaseService = databaseService;
        }

        public bool IsParticipantOf(string experimentId)
        {
            return IsParticipantOf(experimentId, null);
        }

        public bool IsParticipantOf(string experimentId, string experimentGroup)
        {
            // A null, empty or whitespace id is logged as an error and yields false instead of
            // being matched.
            if (string.IsNullOrWhiteSpace(experimentId))
            {
                _logger.Error("Failed to check experiment: undefined experiment id");
                return false;
            }

            var experiments = GetExperiments();
            // A null or empty group means any group: only ids are compared, so id "X" matches
            // stored entries ("x", "A") and ("X", "B") alike.
            if (!string.IsNullOrEmpty(experimentGroup))
            {
                return experiments.Any(item => experimentId.Equals(item.Id, StringComparison.OrdinalIgnoreCase)
                                               && experimentGroup.Equals(item.Group, StringComparison.OrdinalIgnoreCase));
            }

            return experiments.Any(item => experimentId.Equals(item.Id, StringComparison.OrdinalIgnoreCase));
        }

        public List<Experiment> GetExperiments()
        {
            // Materializes the collection named NcpExperiments into a new list on each call;
            // nothing is cached between calls.
            return _databaseService.GetCollection<Experiment>(NcpExperimentsDbName).ToList();
        }
    }
}
