/*
 * Exposes only the Id of a ProcessThread through IProcessThread, and rejects a null thread when
 * the wrapper is built.
 */
using System.Diagnostics;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface;

namespace Dalrotia.Spotlight.Common.Utils
{
    internal class ProcessThreadWrapper : IProcessThread
    {
        private readonly ProcessThread _processThread;

        public ProcessThreadWrapper(ProcessThread processThread)
        {
            _processThread = Guard.NotNull(processThread, nameof(processThread));
        }

        public int Id => _processThread.Id;
    }
}
