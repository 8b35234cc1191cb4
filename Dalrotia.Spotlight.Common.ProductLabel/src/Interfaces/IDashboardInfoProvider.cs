/*
 * Two ways to get DashboardInfo: the active one, which is a Maybe and so may be absent, and a
 * default one.
 */
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.ProductLabel.Interfaces
{
    public interface IDashboardInfoProvider
    {
        Maybe<DashboardInfo> GetActive();
    }

    public interface IDefaultDashboardInfoProvider
    {
        DashboardInfo GetDefault();
    }
}
