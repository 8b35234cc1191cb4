/*
 * A named main menu category that can show or hide a notification and report progress.
 */
namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Categories
{
    public interface ICategory
    {
        string Name { get; }

        void ShowNotification();
        void HideNotification();
        void ReportProgress(Progress progress);
    }
}
