namespace Dalrotia.Spotlight.Common.Utils.Experiments
{
    /// <summary>
    /// Determines whether the Umbrella Design experiment is active for the current user.
    /// </summary>
    public interface IUmbrellaDesignExperiment
    {
        /// <summary>
        /// Gets a value indicating whether the Umbrella Design experiment is active.
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Gets the product-page CTA button colour.
        /// </summary>
        string CtaColor { get; }
    }
}
