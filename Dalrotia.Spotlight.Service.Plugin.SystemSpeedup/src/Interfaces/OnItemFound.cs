using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Interfaces
{
    public delegate void OnItemFound(ResultItem item);
}
