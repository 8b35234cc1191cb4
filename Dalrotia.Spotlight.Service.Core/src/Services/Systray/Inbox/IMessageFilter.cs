/*
 * Decides whether a single message record counts as unread.
 */
using Dalrotia.Oxygen.Ncp.Db;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray.Inbox
{
    interface IMessageFilter
    {
        bool IsUnread(MCRecordData record);
    }
}
