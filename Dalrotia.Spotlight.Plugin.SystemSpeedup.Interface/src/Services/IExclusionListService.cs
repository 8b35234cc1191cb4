/*
 * Declares a two-method exclusion list contract whose get and set calls take separate request
 * types but share the ExclusionListResponse return type.
 */
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services
{
    public interface IExclusionListService
    {
        ExclusionListResponse GetList(GetExclusionListRequest request);

        ExclusionListResponse SetList(SetExclusionListRequest request);
    }
}
