/*
 * Declares inserting a job into a queue list, returning success and any displaced job through an
 * out parameter.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    public interface INotificationInserter
    {
        bool Insert(InProductMessageJob job, List<InProductMessageJob> jobQueue, out InProductMessageJob replacedJob);
    }
}
