/*
 * Holds the menu in a given state until the returned token is disposed.
 */
using System;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu
{
    internal interface IMenuStateController
    {
        IDisposable FreezeMenuState(MenuState state);
    }
}
