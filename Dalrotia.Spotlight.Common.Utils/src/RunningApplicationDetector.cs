using System.Diagnostics;
using System.IO;
using System.Linq;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// A program runs when any process in any session carries its file name without the extension.
    /// </summary>
    [ExportEx(typeof(IRunningApplicationDetector))]
    public class RunningApplicationDetector : IRunningApplicationDetector
    {
        public bool IsApplicationRunning(string applicationFileName)
        {
            var processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(applicationFileName));
            var isRunning = processes.Any();
            foreach (var process in processes)
            {
                process.Dispose();
            }

            return isRunning;
        }
    }
}
