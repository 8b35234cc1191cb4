using System;

namespace Dalrotia.Spotlight.Common.Interface.Timer
{
    /// <summary>
    /// For testing purposes. So we can pass timeouts in milliseconds.
    /// </summary>
    public interface ITimer : IDisposable
    {
        /// <summary>
        /// Raised when the timer elapses.
        /// </summary>
        /// <remarks>
        /// Event arguments are always NULL.
        /// </remarks>
        event EventHandler Elapsed;

        /// <summary>
        /// Gets a value whether the timer is running.
        /// </summary>
        /// <remarks>
        /// This property is not intented to wait for the timer to expire.
        /// It implies that <see cref="Stop"/> ideally has been called.
        /// </remarks>
        bool IsRunning { get; }

        /// <summary>
        /// Starts the timer with a specified interval.
        /// </summary>
        void Start(TimeSpan interval);

        /// <summary>
        /// Stops the timer.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// If the timer is not <see cref="IsRunning"/>.
        /// </exception>
        void Stop();
    }
}
