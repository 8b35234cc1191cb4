/*
 * Exposes an experiment's Id and Group as strings.
 */
namespace Dalrotia.Spotlight.Common.Interface.Experiments
{
    public interface IActiveExperiment
    {
        string Id { get; }

        string Group { get; }
    }
}
