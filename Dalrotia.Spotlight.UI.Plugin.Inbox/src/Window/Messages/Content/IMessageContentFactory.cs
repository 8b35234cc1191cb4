/*
 * Factory contract whose single method turns an MCRecordData record into an IMessageContentModel.
 */
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Spotlight.UI.Common.Ncp.Data;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Content
{
    internal interface IMessageContentFactory
    {
        IMessageContentModel Create(MCRecordData record);
    }
}
