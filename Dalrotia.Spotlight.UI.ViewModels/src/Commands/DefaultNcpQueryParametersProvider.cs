/*
 * Supplies default query parameters by chaining calls on the injected IExtendedUrlQueryBuilder and
 * returning what Build produces. OpenUrlCommand passes this provider to its enricher factory.
 */
using Dalrotia.Spotlight.Common.Utils.Networking.Url;
using Dalrotia.Spotlight.UI.Common.Url;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    [ExportEx(typeof(IDefaultNcpQueryParametersProvider), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class DefaultNcpQueryParametersProvider : IDefaultNcpQueryParametersProvider
    {
        private readonly IExtendedUrlQueryBuilder _builder;

        public DefaultNcpQueryParametersProvider(IExtendedUrlQueryBuilder builder)
        {
            _builder = builder;
        }

        public IReadOnlyQueryParameterCollection GetQueryParameters()
        {
            // The source is always UrlSource.Hover here, whichever caller asks for the parameters.
            return _builder
                .AddStartTimeStamp()
                .AddSource(UrlSource.Hover)
                .AddTheme()
                .AddDebug()
                .AddExperimentGroup()
                .Build();
        }
    }
}
