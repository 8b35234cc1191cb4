/*
 * The two outcomes of a settings popup: Cancel or Add.
 */
namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.ViewModels.Settings
{
    public enum PopupAction
    {
        Cancel,
        Add
    }
}
