/*
 * Fluent builder for URL query parameters. Each Add method returns the builder so calls chain, for
 * example AddLanguage().AddTheme().Build(), and Build yields a read-only parameter collection.
 */
using Dalrotia.Spotlight.Common.Utils.Networking.Url;

namespace Dalrotia.Spotlight.UI.Common.Url;

public interface IExtendedUrlQueryBuilder
{
    IExtendedUrlQueryBuilder AddLanguage();
    IExtendedUrlQueryBuilder AddSource(UrlSource source);
    IExtendedUrlQueryBuilder AddTheme();
    IExtendedUrlQueryBuilder AddDebug();
    IExtendedUrlQueryBuilder AddExperimentGroup();
    IExtendedUrlQueryBuilder AddStartTimeStamp();
    IExtendedUrlQueryBuilder AddCustomParams(UrlParams urlParams);

    IReadOnlyQueryParameterCollection Build();
}
