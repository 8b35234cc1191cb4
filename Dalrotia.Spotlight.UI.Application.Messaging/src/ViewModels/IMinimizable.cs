/*
 * Declares a MinimizeRequested event with standard EventHandler arguments.
 */
using System;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels
{
    public interface IMinimizable
    {
        event EventHandler<EventArgs> MinimizeRequested;
    }
}
