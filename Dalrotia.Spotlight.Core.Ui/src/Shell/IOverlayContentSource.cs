namespace Dalrotia.Spotlight.Core.Ui.Shell
{
    using System;
    using Dalrotia.Spotlight.Core.Ui.Foundation;

    /// <summary>
    /// Pushes the dialog to show over the shell, or null when none is open.
    /// </summary>
    internal interface IOverlayContentSource : IObservable<IViewModel>
    {
    }
}
