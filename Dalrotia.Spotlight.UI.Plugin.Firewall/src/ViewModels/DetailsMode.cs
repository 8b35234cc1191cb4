/*
 * Chooses whether a details page opens normally or with its add dialog.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels
{
    internal enum DetailsMode
    {
        Default = 0,
        ShowAddDialog,
    }
}
