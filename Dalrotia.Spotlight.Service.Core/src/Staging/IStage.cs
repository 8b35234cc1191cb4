/*
 * A named stage evaluates to a State and decides which staging operations that state allows.
 */
namespace Dalrotia.Spotlight.Service.Core.Staging
{
    interface IStage
    {
        string Name { get; }
        State Evaluate();
        bool Allows(Common.Interface.Staging.StagingOperation operation, State state);
    }
}
