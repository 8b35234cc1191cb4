/*
 * OnChangingView takes a view key and returns a string; DashboardViewKey names the dashboard view.
 */
namespace Dalrotia.Spotlight.Common.ProductLabel.Interfaces
{
    public interface IMainNavigation
    {
        string OnChangingView(string viewKey);
        string DashboardViewKey { get; }
        bool LeftNavigationSeparator { get; }
    }
}
