using System;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Runs the work while holding the semaphore and always releases it, also when the work throws.
    /// </summary>
    public static class SemaphoreSlimExtensions
    {
        public static void WithLock(this SemaphoreSlim semaphore, Action action)
        {
            semaphore.Wait();
            try
            {
                action();
            }
            finally
            {
                semaphore.Release();
            }
        }

        public static T WithLock<T>(this SemaphoreSlim semaphore, Func<T> func)
        {
            semaphore.Wait();
            try
            {
                return func();
            }
            finally
            {
                semaphore.Release();
            }
        }

        public static async Task WithLockAsync(this SemaphoreSlim semaphore, Action action)
        {
            await semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                action();
            }
            finally
            {
                semaphore.Release();
            }
        }

        public static async Task WithLockAsync(this SemaphoreSlim semaphore, Func<Task> func)
        {
            await semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                await func().ConfigureAwait(false);
            }
            finally
            {
                semaphore.Release();
            }
        }

        public static async Task<T> WithLockAsync<T>(this SemaphoreSlim semaphore, Func<Task<T>> func)
        {
            await semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                return await func().ConfigureAwait(false);
            }
            finally
            {
                semaphore.Release();
            }
        }
    }
}
