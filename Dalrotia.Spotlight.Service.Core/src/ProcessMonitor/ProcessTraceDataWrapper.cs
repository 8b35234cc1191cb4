/*
 * Carries a process id and parent id, taken either from a kernel trace event or from raw values,
 * so both sources can be handled alike.
 */
using Microsoft.Diagnostics.Tracing.Parsers.Kernel;

namespace Dalrotia.Spotlight.Service.Core.ProcessMonitor
{
    public struct ProcessTraceDataWrapper
    {
        public ProcessTraceDataWrapper(int processId, int parentId)
        {
            ProcessID = processId;
            ParentID = parentId;
            // Data is null for wrappers built from raw ids, so callers must check it before use.
            Data = null;
        }

        public ProcessTraceDataWrapper(ProcessTraceData data)
        {
            ProcessID = data.ProcessID;
            ParentID = data.ParentID;
            Data = data;
        }

        public int ProcessID { get; }

        public int ParentID { get; }

        public ProcessTraceData Data { get; }
    }
}
