/*
 * Runs an action through a strategy that also receives the call's DefaultArgs.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.UI.Common.Services
{
    public interface IDeferredCommunicationExecutionStrategy
    {
        void Execute(Action action, DefaultArgs arguments);
    }
}
