/*
 * Enumerates display contexts, with None as the default zero value.
 */
namespace Dalrotia.Oxygen.Ncp
{
    public enum DisplayContext
    {
        None,
        Alert,
        Inbox,
        DashboardBanner,
        MainUiOverlay
    }
}
