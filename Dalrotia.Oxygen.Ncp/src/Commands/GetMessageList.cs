/*
 * Requests a List of MCRecordData filtered by Query, a map from a field name to its expected
 * value, such as MessageEnabledState mapped to true.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Oxygen.Ncp.Db;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class GetMessageList : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{17C92A25-9F76-4941-BC3B-F1287B9A03B8}");
        public static Type ReturnType => typeof(List<MCRecordData>);

        public GetMessageList()
        {
            Id = MessageId;
        }

        public Dictionary<string, object> Query { get; set; }
    }
}
