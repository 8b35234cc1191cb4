/*
 * Lookup of processes by id, by file name or for the current process. GetProcessById returns an
 * IProcess directly, while TryGetProcessById wraps the result in a Maybe; GetFriendlyProcessNames
 * takes an IFileVersionInfoFactory to build names for the given processes.
 */
using System.Collections.Generic;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Interface
{
    public interface IProcessAccess
    {
        IProcess GetProcessById(int processId);
        Maybe<IProcess> TryGetProcessById(int processId);
        IProcess GetCurrentProcess();
        IEnumerable<IProcess> GetProcesses(string processFileName);
        IEnumerable<string> GetFriendlyProcessNames(IEnumerable<IProcess> processes, IFileVersionInfoFactory fileVersionInfoFactory);
    }
}
