namespace Dalrotia.Spotlight.Common.Utils.Experiments
{
    /// <summary>
    /// Reports whether this experiment is active.
    /// </summary>
    public interface IVpnExperimentStatus
    {
        /// <summary>
        /// Returns <c>true</c> if the user participates in the VPN suggestions experiment.
        /// </summary>
        bool IsActive();
    }
}
