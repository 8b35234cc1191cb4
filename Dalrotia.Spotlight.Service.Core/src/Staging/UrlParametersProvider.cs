/*
 * Finds parameters for a stage by matching its Name against each provider's StageName and asking
 * the first match for the given state. When no provider matches, the result is none, which the
 * engine turns into an empty list.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Staging;
using DryIocAttributes;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Staging
{
    [ExportEx(typeof(IUrlParametersProvider), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class UrlParametersProvider : IUrlParametersProvider
    {
        private readonly IEnumerable<IStageUrlParametersProvider> _providers;

        public UrlParametersProvider(IEnumerable<IStageUrlParametersProvider> providers)
        {
            _providers = providers;
        }

        public Maybe<IEnumerable<UrlParameter>> GetParameters(IStage stage, State state)
        {
            return _providers
                .FirstOrNone(provider => provider.StageName == stage.Name)
                .Select(x => x.GetParameters(state));
        }
    }
}
