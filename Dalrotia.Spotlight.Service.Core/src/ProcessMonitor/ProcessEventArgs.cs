/*
 * Copies every property of a WMI event arrival into a name-to-value dictionary. The constructor
 * casts its argument to EventArrivedEventArgs, so any other EventArgs type throws
 * InvalidCastException.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace Dalrotia.Spotlight.Service.Core.ProcessMonitor
{
    public class ProcessEventArgs : EventArgs
    {
        public Dictionary<string, object> Properties { get; }

        public ProcessEventArgs(EventArgs eventArgs)
        {
            Properties = new Dictionary<string, object>();

            foreach (var property in ((EventArrivedEventArgs) eventArgs).NewEvent.Properties)
            {
                Properties.Add(property.Name, property.Value);
            }
        }
    }
}
