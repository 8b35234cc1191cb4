/*
 * Works out a notify icon status from a sequence of findings passed in by the caller.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray
{
    interface INotifyIconStatusProvider
    {
        NotifyIconStatus GetStatus(IEnumerable<Finding> findings);
    }
}
