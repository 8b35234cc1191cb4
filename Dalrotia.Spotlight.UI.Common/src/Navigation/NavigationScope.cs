/*
 * The three scopes a navigation can apply to.
 */
namespace Dalrotia.Spotlight.UI.Common.Navigation
{
    public enum NavigationScope
    {
        Main,
        Local,
        Global
    }
}
