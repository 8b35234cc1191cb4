using System;
using System.Threading;

namespace Dalrotia.Spotlight.Common.Utils
{
    public static class CancellationTokenSourceExtensions
    {
        /// <summary>
        /// Cancels unless the source is already disposed (then there is nothing left to cancel).
        /// </summary>
        public static void SafeCancel(this CancellationTokenSource cancellationTokenSource)
        {
            try
            {
                cancellationTokenSource?.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
