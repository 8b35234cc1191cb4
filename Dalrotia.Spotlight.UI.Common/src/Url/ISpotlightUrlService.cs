using System;
using System.Threading.Tasks;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.UI.Common.Url;

public interface ISpotlightUrlService
{
    /// <summary>
    /// Get a complete web site url based on host, realm, language received from server
    /// </summary>
    Task<Maybe<Uri>> GetUrlAsync(UrlParams urlParams);
}
