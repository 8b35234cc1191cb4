using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Startup
{
    public interface IStartupLimiter
    {
        void Init(ResolverMode mode);

        void Update(ResolverMode mode);

        bool ExceedsLimit(BootStoreItemKind kind);

        bool ExceedsLimit(StartupEntriesIssueDetail item);

        bool ShowScanned(State state);

        bool CanResolve(State state);
    }
}
