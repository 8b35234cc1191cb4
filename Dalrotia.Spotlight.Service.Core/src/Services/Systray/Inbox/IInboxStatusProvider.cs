/*
 * Returns the inbox status and raises StatusChanged with InboxStatusEventArgs.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray.Inbox
{
    interface IInboxStatusProvider
    {
        event EventHandler<InboxStatusEventArgs> StatusChanged;
        InboxStatus GetStatus();
    }
}
