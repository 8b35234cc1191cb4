/*
 * Decides which stage is active and answers queries against it: whether an operation may run,
 * which URL parameters apply, and which stage name goes into heartbeat telemetry. Stages are
 * sorted once. Each query resumes at the last stage named in storage and takes the first stage
 * whose evaluated state is active. If the reset controller requires a reset for that candidate,
 * the flow is reset and the search runs again. Only CanRun writes the found stage back to storage.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Staging;
using Dalrotia.Spotlight.Common.Telemetry;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Staging.FlowReset;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using DryIocAttributes;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.Service.Core.Staging
{
    [ExportEx(typeof(IStagingEngine), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(IHeartbeatPropertiesProvider), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class StagingEngine : IStagingEngine, IHeartbeatPropertiesProvider
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<StagingEngine>();
        private readonly IList<IStage> _stages;
        private readonly IStateStorage _storage;
        private readonly IUrlParametersProvider _urlParamsProvider;
        private readonly IStagingFlowResetController _resetController;

        public StagingEngine(IEnumerable<IStage> stages,
            IComparer<IStage> comparer,
            IStateStorage storage,
            IUrlParametersProvider urlParamsProvider,
            IStagingFlowResetController resetController)
        {
            // This sort fixes the walk order for every later search, and the comparer throws on
            // any stage type it does not list.
            _stages = stages.OrderBy(x => x, comparer).ToList();
            _storage = storage;
            _urlParamsProvider = urlParamsProvider;
            _resetController = resetController;
        }

        public bool CanRun(StagingOperation operation)
        {
            Maybe<(IStage stage, State state)> pair = GetActiveStage();
            bool canRun = pair.Match(x =>
            {
                // Persisting on each check stamps the active stage with a fresh time. Later
                // searches resume from that entry, and first-occurrence lookups count from its
                // earliest entry.
                _storage.Persist(x.stage.Name, x.state);
                return x.stage.Allows(operation, x.state);
            }, 
            () => false);

            _logger.Information("{Operation} can run: {CanRun}. Active stage is {ActiveStage}", operation, canRun, Print(pair));
            return canRun;
        }

        public IEnumerable<UrlParameter> GetParameters()
        {
            Maybe<(IStage stage, State state)> pair = GetActiveStage();

            // With no active stage, or no provider for its name, the result is an empty list
            // rather than a missing value.
            List<UrlParameter> urlParameters =
                pair
                .Select(x => _urlParamsProvider.GetParameters(x.stage, x.state))
                .ValueOr(Enumerable.Empty<UrlParameter>).ToList();

            _logger.Information("Url parameters: {V}. Active stage is {ActiveStage}", Print(urlParameters), Print(pair));
            return urlParameters;
        }

        public IEnumerable<KeyValuePair<string, object>> GetProperties()
        {
            var activeStage = GetActiveStage();

            // Yields exactly one property named stage. Its value is the stage name, with a
            // completing or paused suffix, or n/a when nothing is active.
            return Enumerable
                .Repeat(activeStage.Match(x => GetActiveStagePropertyValue(x.stage, x.state), () => "n/a"), 1)
                .Select(CreateProperty);
        }

        private Maybe<(IStage stage, State state)> GetActiveStage()
        {
            Maybe<(IStage stage, State state)> nominee = GetActiveStageCandidate();
            nominee = nominee.Select(ApproveActiveStageCandidate);
            // ValueOrMaybe runs a fresh search when the nominee is empty, both after a reset and
            // when the first search found nothing, so stages can be evaluated twice in one query.
            return nominee.ValueOrMaybe(GetActiveStageCandidate);
        }

        /// <summary>
        /// SkipWhile keeps the last stored stage itself, so that stage stays current until it
        /// evaluates as inactive, and earlier stages are not revisited. Without a stored stage, the
        /// whole list is searched.
        /// </summary>
        private Maybe<(IStage stage, State state)> GetActiveStageCandidate() =>
            GetLastStoredStage()
                .Match(
                    lastStored => _stages.SkipWhile(x => x != lastStored),
                    () => _stages)
                .Select(x => (stage: x, state: x.Evaluate()))
                .FirstOrNone(x => x.state.IsActive);

        private Maybe<IStage> GetLastStoredStage()
        {
            return _storage.GetLastStageName().Select(lastStageName => _stages.FirstOrNone(x => x.Name == lastStageName));
        }

        private Maybe<(IStage stage, State state)> ApproveActiveStageCandidate((IStage stage, State state) activeStage)
        {
            Maybe<DateTime> firstStoredOccurrence = GetFirstStoredOccurrence(activeStage.stage);
            // The controller receives the timestamp of the stage's earliest stored entry, or none
            // if the stage was never persisted.
            if (!_resetController.IsResetRequired(activeStage.stage, firstStoredOccurrence)) return activeStage;

            _resetController.ResetStagingFlow();

            return Maybe.None;
        }

        private Maybe<DateTime> GetFirstStoredOccurrence(IStage stage)
        {
            return _storage.GetFirstOccurrence(stage.Name);
        }

        private static string Print(Maybe<(IStage stage, State state)> stageState) => stageState.Select(s => $"{s.stage.Name} ({s.state})").ToString();
        private static string Print(IReadOnlyCollection<UrlParameter> urlParameters) => !urlParameters.Any() ? "<None>" : string.Join(",", urlParameters);
        private static string GetActiveStagePropertyValue(IStage stage, State state)
        {
            switch (state)
            {
                case State.Completing _:
                    return $"{stage.Name}, completing";

                case State.Paused _:
                    return $"{stage.Name}, paused";

                default:
                    return stage.Name;
            }
        }

        private static KeyValuePair<string, object> CreateProperty(string stageName) => new KeyValuePair<string, object>("stage", stageName);
    }
}
