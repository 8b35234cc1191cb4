/*
 * String keys naming the UI and task pool schedulers.
 */
namespace Dalrotia.Spotlight.UI.Common.Reactive
{
    public static class Schedulers
    {
        public const string Ui = "UiScheduler";

        public const string TaskPool = "TaskScheduler";
    }
}
