namespace Dalrotia.Spotlight.Common.Utils.Logging.Sensitive
{
    /// <summary>Creates a delicate logger.</summary>
    public interface IDelicateLoggerFactory
    {
        /// <summary>
        /// Creates a delicate logger.
        /// </summary>
        /// <typeparam name="T">Containing class for logger.</typeparam>
        /// <returns>A delicate logger.</returns>
        IDelicateLogger CreateLogger<T>();
    }
}
