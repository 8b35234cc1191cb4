/*
 * Contracts for making the application visible and for observing ApplicationState, whose latest
 * value is also readable directly.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;

namespace Dalrotia.Spotlight.UI.Common
{
    public interface IApplicationState
    {
        void SetToVisible();
    }

    public interface IApplicationStateFeed : IObservable<ApplicationState>
    {
        ApplicationState CurrentState { get; }
    }
}
