/*
 * Returns the available restore snapshots as a list of RestoreSnapshot records, each with its id,
 * type, creation time and origin.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response
{
    [Serializable]
    public class RestoreGetSnapshotsResponse : DefaultResponse
    {
        public List<RestoreSnapshot> Snapshots { get; set; }
    }
}
