/*
 * Sealed event arguments pairing a systray EventKind with one free-form string parameter.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Systray;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public sealed class TrackingEventArgs : DefaultArgs
    {
        public EventKind Kind { get; set; }
        public string Parameter { get; set; }
    }
}
