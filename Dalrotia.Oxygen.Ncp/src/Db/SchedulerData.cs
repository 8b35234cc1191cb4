/*
 * Pairs a message id with the time it is due, and gives the pair as JSON through ToString.
 */
using System;
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Db
{
    [Serializable]
    public class SchedulerData
    {
        public string MessageId { get; set; }
        public DateTimeOffset MessageDueTime { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
