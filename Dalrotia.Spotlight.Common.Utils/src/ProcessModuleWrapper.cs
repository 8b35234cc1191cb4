/*
 * Exposes only the file name of a ProcessModule through IProcessModule, and rejects a null module
 * when the wrapper is built.
 */
using System.Diagnostics;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface;

namespace Dalrotia.Spotlight.Common.Utils
{
    internal class ProcessModuleWrapper : IProcessModule
    {
        private readonly ProcessModule _processModule;

        public ProcessModuleWrapper(ProcessModule processMainModule)
        {
            _processModule = Guard.NotNull(processMainModule, nameof(processMainModule));
        }

        public string FileName => _processModule.FileName;
    }
}
