using System;

namespace Dalrotia.Spotlight.Common.Interface.Services.Systray
{
    public class InboxStatusEventArgs : EventArgs
    {
        public InboxStatusEventArgs(InboxStatus status)
        {
            Status = status;
        }

        public InboxStatus Status { get; }
    }
}
