namespace Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes
{
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.Common.Utils.NativeApi;

    using DryIocAttributes;

    using System;
    using System.Threading;

    [ExportEx(typeof(IPipeMonitor), IfAlreadyExported.AppendNotKeyed)]
    internal class PipeMonitor : IPipeMonitor
    {
        private readonly IKernelApiWrapper _kernelApiWrapper;

        private readonly IConditionAwaiter _conditionAwaiter;

        public PipeMonitor(
            IKernelApiWrapper kernelApiWrapper,
            IConditionAwaiter conditionAwaiter)
        {
            this._kernelApiWrapper = kernelApiWrapper;
            this._conditionAwaiter = conditionAwaiter;
        }

        /// <summary>
        /// Checks whether the pipe exists.
        /// </summary>
        /// <param name="pipeName">Pipe name to check.</param>
        /// <returns>True if pipe exists, otherwise false.</returns>
        public bool PipeExists(string pipeName)
        {
            // A timeout of 0 checks availability without waiting. The name is placed in the local
            // pipe namespace. A null or empty name returns false without any native call.
            return !string.IsNullOrEmpty(pipeName) && this._kernelApiWrapper.WaitNamedPipe(@"\\.\pipe\" + pipeName, 0);
        }

        /// <summary>
        /// Waits until the given pipe is ready.
        /// </summary>
        /// <param name="pipeName">The pipe name to wait for.</param>
        /// <param name="timeout">Passed timeout after which the method aborts the wait.</param>
        /// <param name="token">The <see cref="CancellationToken"/> to observe.</param>
        /// <returns>True if pipe state is found, otherwise false.</returns>
        public bool WaitPipeReady(string pipeName, TimeSpan timeout, CancellationToken token)
        {
            // This polls PipeExists every 100 ms until it returns true, the timeout elapses or the
            // token is cancelled.
            return !string.IsNullOrEmpty(pipeName)
                   && this._conditionAwaiter.Await(() => this.PipeExists(pipeName), timeout, TimeSpan.FromMilliseconds(100), token);
        }
    }
}
