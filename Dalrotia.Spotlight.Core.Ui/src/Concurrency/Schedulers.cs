/*
 * String constant naming the UI scheduler, so every caller uses the same name.
 */
using System.Reactive.Concurrency;

namespace Dalrotia.Spotlight.Core.Ui.Concurrency
{
    public static class Schedulers
    {
        public const string Ui = "Ui";
    }
}
