/*
 * Reports whether the stage's lifetime is currently active.
 */
namespace Dalrotia.Spotlight.Service.Core.Staging
{
    interface IStageLifetime
    {
        bool IsActive { get; }
    }
}
