/*
 * Starts the program with the given file name and argument string, without waiting for it or
 * keeping the returned process.
 */
using System.Diagnostics;

namespace Antivirus.ContextMenu.Process
{
    internal class Process : IProcess
    {
        public static IProcess Instance => new Process();

        public void Start(string process, string arguments)
        {
            System.Diagnostics.Process.Start(new ProcessStartInfo
            {
                FileName = process,
                Arguments = arguments
            });
        }
    }
}
