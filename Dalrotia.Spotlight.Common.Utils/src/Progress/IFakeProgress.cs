using System;

namespace Dalrotia.Spotlight.Common.Utils.Progress
{
    /// <summary>
    /// Each Changed event carries the simulated value as a double. Stop ends events until Start is
    /// called again.
    /// </summary>
    public interface IFakeProgress
    {
        /// <summary>
        /// Starts generating fake progress events based on the provided 
        /// progress options.
        /// <see cref="FakeProgressOptions"/>
        /// </summary>
        void Start(FakeProgressOptions options);

        /// <summary>
        /// Stops generating fake progress events
        /// </summary>
        void Stop();

        /// <summary>
        /// Event triggered when progress is simuliated
        /// </summary>
        event EventHandler<double> Changed;
    }
}
