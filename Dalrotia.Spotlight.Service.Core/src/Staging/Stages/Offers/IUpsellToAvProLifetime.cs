namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Offers
{
    /// <summary>
    /// How long one stage stays active.
    /// </summary>
    interface IUpsellToAvProLifetime : IStageLifetime
    {
    }
}
