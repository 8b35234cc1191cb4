/*
 * Builds the process for the updater executable, located in the application's base directory,
 * which also serves as its working directory; it runs with no shell and no window. The run mode's
 * enum name is the only command-line argument. The Process is only configured here and handed to
 * ProcessWrapper; this method does not start it.
 */
using System.Diagnostics;
using System.IO;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils;

namespace Dalrotia.Spotlight.Service.Core.ProductUpdate
{
    [ExportEx(typeof(IProductUpdaterProcessFactory))]
    public class ProductUpdaterProcessFactory : IProductUpdaterProcessFactory
    {
        public IProcess CreateProcess(UpdaterRunMode runMode)
        {
            return new ProcessWrapper(new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    WorkingDirectory = System.AppDomain.CurrentDomain.BaseDirectory,
                    FileName = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, ProductDefinitions.UpdaterFileName),
                    Arguments = runMode.ToString(),
                    UseShellExecute = false,
                    CreateNoWindow = true
                }
            });
        }
    }
}
