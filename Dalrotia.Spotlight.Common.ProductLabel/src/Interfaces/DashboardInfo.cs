/*
 * Carries a view key that is fixed once the constructor sets it.
 */
namespace Dalrotia.Spotlight.Common.ProductLabel.Interfaces
{
    public class DashboardInfo
    {
        public DashboardInfo(string viewKey)
        {
            ViewKey = viewKey;
        }

        public string ViewKey { get; }
    }
}
