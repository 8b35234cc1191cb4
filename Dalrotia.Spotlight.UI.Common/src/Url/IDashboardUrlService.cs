/*
 * Asynchronously gets the dashboard Uri for a section, as a Maybe.
 */
using System;
using System.Threading.Tasks;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.UI.Common.Url;

public interface IDashboardUrlService
{
    Task<Maybe<Uri>> GetDashboardUrlAsync(string section);
}
