/*
 * Adds an optional application state to the default argument message.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class ApplicationStateAwareArgs : DefaultArgs
    {
        public ApplicationState? AppState { get; set; }
    }
}
