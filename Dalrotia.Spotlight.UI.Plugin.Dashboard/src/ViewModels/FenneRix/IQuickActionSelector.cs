/*
 * Applies a chosen tile either as an added quick action or as a replacement.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.FenneRix
{
    public interface IQuickActionSelector
    {
        void AddQuickAction(QuickActionTileItem tile);

        void ReplaceQuickAction(QuickActionTileItem tile);
    }
}
