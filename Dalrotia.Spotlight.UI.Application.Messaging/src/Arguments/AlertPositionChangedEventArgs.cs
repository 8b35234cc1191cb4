/*
 * Event data carrying the new NcpAlertPosition for an alert-position change; the value is set once
 * in the constructor and is read-only afterwards.
 */
using System;
using Dalrotia.Spotlight.UI.Application.Messaging.Logic;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Arguments
{
    public class AlertPositionChangedEventArgs : EventArgs
    {
        public AlertPositionChangedEventArgs(NcpAlertPosition position)
        {
            Position = position;
        }
        
        public NcpAlertPosition Position { get; }
    }
}
