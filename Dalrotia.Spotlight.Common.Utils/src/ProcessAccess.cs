using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// The running processes as IProcess wrappers. A process is looked up by its file name without
    /// the extension, the way Windows names processes ("X.exe" finds the processes "X").
    /// </summary>
    public class ProcessAccess : IProcessAccess
    {
        public IProcess GetProcessById(int processId) => new ProcessWrapper(Process.GetProcessById(processId));

        public Maybe<IProcess> TryGetProcessById(int processId)
        {
            try
            {
                return Maybe.Some<IProcess>(GetProcessById(processId));
            }
            catch (ArgumentException)
            {
                return Maybe.None;
            }
        }

        public IProcess GetCurrentProcess() => new ProcessWrapper(Process.GetCurrentProcess());

        public IEnumerable<IProcess> GetProcesses(string processFileName)
        {
            return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(processFileName))
                .Select(process => (IProcess)new ProcessWrapper(process))
                .ToList();
        }

        /// <summary>
        /// The file description of each process's program, or its process name where the program
        /// has none.
        /// </summary>
        public IEnumerable<string> GetFriendlyProcessNames(IEnumerable<IProcess> processes, IFileVersionInfoFactory fileVersionInfoFactory)
        {
            return processes
                .Select(process =>
                {
                    var description = fileVersionInfoFactory.GetFileVersionInfo(process.MainModuleFileName)?.FileDescription;
                    return string.IsNullOrWhiteSpace(description) ? process.ProcessName : description;
                })
                .ToList();
        }
    }
}
