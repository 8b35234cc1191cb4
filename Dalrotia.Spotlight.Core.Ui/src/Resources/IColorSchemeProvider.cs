/*
 * Publishes color scheme values as an observable feed.
 */
using System;

namespace Dalrotia.Spotlight.Core.Ui.Resources
{
    public interface IColorSchemeProvider
    {
        IObservable<ColorScheme> Feed { get; }
    }
}
