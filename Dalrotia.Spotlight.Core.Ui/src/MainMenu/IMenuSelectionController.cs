/*
 * Clears the menu selection and returns a disposable handle.
 */
using System;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu
{
    public interface IMenuSelectionController
    {
        IDisposable ClearSelection();
    }
}
