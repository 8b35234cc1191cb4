namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Offers
{
    /// <summary>
    /// One requirement of a stage, registered under its own name.
    /// </summary>
    interface IUpsellToAvProLifetimeCondition : ICondition
    {
    }
}
