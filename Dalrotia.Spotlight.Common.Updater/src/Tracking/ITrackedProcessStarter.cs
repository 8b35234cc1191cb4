/*
 * Tries to start a program file with arguments, tracking properties and environment variables, and
 * gives back an optional process handle.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Functional;
using System.Collections.Generic;
using System.IO;

namespace Dalrotia.Spotlight.Common.Updater.Tracking;

internal interface ITrackedProcessStarter
{
    Maybe<IProcess> TryStartProcess(FileInfo fileInfo, string args, Dictionary<string, object> trackingProperties, IDictionary<string, string> envVariables);
}
