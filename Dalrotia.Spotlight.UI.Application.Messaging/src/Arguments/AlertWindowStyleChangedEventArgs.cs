/*
 * Event data carrying the new AlertWindowStyle for an alert window style change; the style is
 * fixed at construction and exposed read-only.
 */
using System;
using Dalrotia.Oxygen.Ncp.Bridge.Api.Alert;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Arguments
{
    public class AlertWindowStyleChangedEventArgs : EventArgs
    {
        public AlertWindowStyleChangedEventArgs(AlertWindowStyle style)
        {
            Style = style;
        }
        
        public AlertWindowStyle Style { get; }
    }
}
